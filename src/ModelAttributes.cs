/*
 * Holds optional per-model lookups for display mode, material, root child index and orientation.
 * An unset table or a missing model yields a default: the default mode, a null material, -1 or
 * identity.
 */
using System;

sealed class ModelAttributes: AttributeBase{
  // Models' model info:
  CountSet<IModelNode,ElementDisplayFlags> modes;
  // Models' materials:
  CountSet<IModelNode,IStyleSheet> materials;
  // Models' root children indices:
  CountSet<IModelNode,int> childIndices;
  // Models' orientations:
  CountSet<IModelNode,Affine3d> orientations;

  // Methods:

  [HotPath]
  public ElementDisplayFlags GetMode(IModelNode model){
    return modes==null?default(ElementDisplayFlags):modes.GetOrDefault(model,default(ElementDisplayFlags));
  }

  [HotPath]
  public IStyleSheet GetMaterial(IModelNode model){
    return materials==null?null:materials.GetOrDefault(model,null);
  }

  [HotPath]
  public int FindChildIndex(IModelNode model){
    if((childIndices!=null)&&((model.Options&ScanFlags.Group)!=0)){
      int index=childIndices.GetOrDefault(model,-1);
      // Only group models qualify, and the stored index must lie from 0 up to model.Index
      // exclusive; otherwise -1 is returned.
      if((index>=0)&&(index<model.Index)){
        return index;
      }
    }
    return -1;
  }

  [HotPath]
  public Affine3d GetOrientation(IModelNode model){
    return orientations==null?Affine3d.Identity:orientations.GetOrDefault(model,Affine3d.Identity);
  }
}
