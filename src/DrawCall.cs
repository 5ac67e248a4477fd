/*
 * Describes one drawable part: a primitive range of a geometry, drawn with a material, view flags
 * and a layer. Every setter skips unchanged values and otherwise clears the cached hash, which
 * GetHashCode rebuilds lazily, so hashing follows edits. Intersect merges two parts that agree on
 * everything but their batch. Validate reports configuration problems into an ErrorCollector.
 */
using System;

sealed class DrawCall: IMemberSymbol,IDescribable,IEquatable<IMemberSymbol>{
  // State:
  PrimitiveRange batch;
  ViewFlags flags;
  ITypeRef geometry;
  /// <summary>
  /// Cached hash where 0 means not yet computed, so a hash that really works out to 0 is recomputed
  /// on every call.
  /// </summary>
  int hashCode;
  int layer;
  IStyleSheet material;

  public PrimitiveRange Batch{
    get=>batch;
    set{
      if(batch.Equals(value)){
        return;
      }
      batch=value;
      hashCode=0;
    }
  }

  public ViewFlags Flags{
    // Adds Transparent when the material's base color alpha is neither about 0 nor about 1. For
    // example, alpha 0.5 yields the stored flags plus Transparent, while alpha 1 leaves them as
    // stored.
    get=>flags|((material!=null)&&(!MathUtil.ApproxEquals(material.BaseColor.Value.A,0))&&(!MathUtil.ApproxEquals(material.BaseColor.Value.A,1))?ViewFlags.Transparent:0);
    set{
      if(flags==value){
        return;
      }
      flags=value;
      hashCode=0;
    }
  }

  public ITypeRef Geometry{
    get=>geometry;
    set{
      if(geometry==value){
        return;
      }
      geometry=value;
      hashCode=0;
    }
  }

  public int Layer{
    get=>layer;
    set{
      int clamped;
      // Clamps to -500..500 before comparing, so setting 900 on a layer already at 500 changes
      // nothing and keeps the cached hash.
      if((clamped=MathUtil.Clamp(value,-500,500))==layer){
        return;
      }
      layer=clamped;
      hashCode=0;
    }
  }

  public IStyleSheet Material{
    get=>material;
    set{
      if(material==value){
        return;
      }
      material=value;
      hashCode=0;
    }
  }

  // Creation:

  public DrawCall(){
    batch=PrimitiveRange.Empty;
  }
  public DrawCall(IMemberSymbol other){
    batch=other.Batch;
    flags=other.Flags;
    geometry=other.Geometry;
    layer=other.Layer;
    material=other.Material;
  }
  public DrawCall(
    ITypeRef geometry,
    PrimitiveRange batch,
    IStyleSheet material=null,
    ViewFlags flags=ViewFlags.FrontFaces,
    int layer=0
  ){
    this.geometry=geometry;
    this.batch=batch;
    this.material=material;
    this.flags=flags;
    // Goes through the property so the layer is clamped.
    Layer=layer;
  }

  // Methods:

  public bool Equals(IMemberSymbol other){
    if(other==this){
      return true;
    }
    DrawCall call;
    // Any other IMemberSymbol implementation is never equal, even with identical values.
    if((call=other as DrawCall)==null){
      return false;
    }
    // Uses the Flags property, so derived transparency counts toward equality, as does the hash.
    return (
      batch.Equals(call.batch)&&
      Flags==call.Flags&&
      EqualityHelper<IComparableKey>.AreEqual((IComparableKey)geometry,(IComparableKey)call.geometry)&&
      layer==call.layer&&
      EqualityHelper<IStyleSheet>.AreEqual(material,call.material)
    );
  }
  public override int GetHashCode(){
    if(hashCode==0){
      int hash=479525493;
      hash=HashCodeCombiner.CombineInt(batch.GetHashCode(),hash);
      hash=HashCodeCombiner.MixInt((int)Flags,hash);
      hash=HashCodeCombiner.CombineObject(geometry,hash);
      hash=HashCodeCombiner.MixInt(layer,hash);
      hash=HashCodeCombiner.CombineObject(material,hash);
      hashCode=hash;
    }
    return hashCode;
  }

  public IMemberSymbol Intersect(IMemberSymbol other){
    // Parts can be combined only when everything except the batch matches. The comparison uses the
    // properties, so derived transparency must agree too.
    if(
      (Layer!=other.Layer)||
      (Flags!=other.Flags)||
      (!EqualityHelper<IComparableKey>.AreEqual((IComparableKey)Geometry,(IComparableKey)other.Geometry))||
      (!EqualityHelper<IStyleSheet>.AreEqual(Material,other.Material))
    ){
      return null;
    }
    PrimitiveRange merged=Batch.MergeWith(other.Batch);
    // An empty merged range yields null rather than a part with nothing to draw.
    if(merged.Equals(PrimitiveRange.Empty)){
      return null;
    }
    return new DrawCall(Geometry,merged,Material,Flags,Layer);
  }

  public void Validate(ErrorCollector errors){
    if(batch.Count==0){
      errors.Report("batch",ConfigMessageFactory.Create("Primitive batch is empty.",ConfigMessageKind.Error),null);
    }
    if((batch.Indexed)&&(geometry!=null)&&(geometry.IndexCount==0)){
      errors.Report("batch",ConfigMessageFactory.Create("Primitive batch is indexed but model geometry is not.",ConfigMessageKind.Warning),null);
    }
    // Face visibility is only checked for triangle topologies.
    if((batch.Topology==LayoutMode.TriangleStrip)||(batch.Topology==LayoutMode.Triangles)){
      if((flags&(ViewFlags.FrontFaces|ViewFlags.BackFaces))==0){
        errors.Report("flags",ConfigMessageFactory.Create("Neither front- nor back-facing triangles visible.",ConfigMessageKind.Warning),null);
      }
    }
    if(geometry==null){
      errors.Report("geometry",ConfigMessageFactory.Missing(),null);
    }
  }
}
