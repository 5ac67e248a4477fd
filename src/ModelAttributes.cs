using System;

/// <summary>
/// Per-model lookups; each table may be null, and every getter then returns its default.
/// </summary>
sealed class ModelAttributes: AttributeBase{
  // Models' model info:
  CountSet<IElementNode2,StyleFlags3> modes;
  // Models' materials:
  CountSet<IElementNode2,IStyleSheet> materials;
  // Models' root children indices:
  CountSet<IElementNode2,int> childIndices;
  // Models' orientations:
  CountSet<IElementNode2,Affine3d> orientations;

  // Methods:

  [HotPath]
  public StyleFlags3 GetMode(IElementNode2 model){
    return modes==null?default(StyleFlags3):modes.GetOrDefault(model,default(StyleFlags3));
  }

  [HotPath]
  public IStyleSheet GetMaterial(IElementNode2 model){
    return materials==null?null:materials.GetOrDefault(model,null);
  }

  [HotPath]
  public int FindChildIndex(IElementNode2 model){
    // A child index applies only to group models.
    if((childIndices!=null)&&((model.Options&ScanFlags.Group)!=0)){
      int index=childIndices.GetOrDefault(model,-1);
      // Stored indices outside 0..child count-1 are ignored and yield -1.
      if((index>=0)&&(index<model.Index)){
        return index;
      }
    }
    return -1;
  }

  [HotPath]
  public Affine3d GetOrientation(IElementNode2 model){
    return orientations==null?Affine3d.Identity:orientations.GetOrDefault(model,Affine3d.Identity);
  }
}
