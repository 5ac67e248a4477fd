using System;
using System.Runtime.CompilerServices;


// Code generated with 'plywood.cs'. DO NOT EDIT!

/// <include file="Tinman.Shape.Cube.xml" path="doc/summary"/>
internal sealed class CubeShape : ShapeBase
{
  public static readonly ReadContext Descriptor = new ComponentFormatOf<CubeShape>("Shape_Cube", 107);
  public static readonly LogChannel Log = LogFactory.GetLog("Tinman.Terrain.Shapes.Shape_Cube");

  private double accuracy;
  private IVectorShape[] faces;
  private int[] faceIndices;
  private IVectorShape shape;

  public override ConfigValue ToConfig()
    => ShapeCodec.Holder.GetInstance().CubemapShape.EmptyValue().NewInstance()
    .SetConfigured("shape", shape)
    .SetNumber("accuracy", accuracy)
    .Resolve(this);


  public override Rect2d Bounds => Rect2d.Inverted;
  public override bool IsEmpty => true;
  public override int ChildCount => 2;

  public override int ChildCount2
  {
    get
    {
      TryExplode();
      return faceIndices.Length;
    }
  }
  public override Alignment Kind => global::Alignment.Cubemap;


  public override IVectorShape ToAbsolute()
  {
    if (shape != null) return Derive(shape.ToAbsolute());
    TryExplode();
    IVectorShape[] all = new IVectorShape[6];
    for (int i = 0; i < all.Length; i++)
      if (faces[i] != null)
        all[i] = faces[i].ToAbsolute();
    return Derive(all);
  }

  public override int Measure(
    Rect2d area, double tolerance = 0, IVectorFactory factory = null)
    => -1;
  
  public override IVectorShape Normalize()
  {
    if (shape != null) return Derive(shape.Normalize());
    TryExplode();
    IVectorShape[] all = new IVectorShape[6];
    for (int i = 0; i < all.Length; i++)
      if (faces[i] != null)
        all[i] = faces[i].Normalize();
    return Derive(all);
  }
  
  public override ISerializable Decode(int version, BinaryStream2 stream)
  {
    base.Decode(version, stream);
    if (version == 1)
    {
      stream.ReadValue();
      stream.ReadValue();
      stream.ReadValue();
      stream.ReadValue();
    }
    faces = ArrayCodec<IVectorShape>.ReadArray(stream);
    accuracy = 0;
    shape = null;
    return this;
  }
  
  public override double Offset(double x, double y,
    double max = double.MaxValue)
    => max;


  public override double OffsetDetailed(double x, double y,
    out Edge edge, out Vector3 normal, double max = double.MaxValue)
  {
    edge = Edge.Invalid;
    normal = Vector3.Zero;
    return max;
  }

  public override IVectorShape WithMode(Orientation orientation)
  {
    TryExplode();
    int index = (int)orientation;
    return index < 0 || index >= faces.Length ? null : faces[index];
  }
  
  public override IVectorShape Simplify()
  {
    if (shape != null) return Derive(shape.Simplify());
    TryExplode();
    IVectorShape[] all = new IVectorShape[6];
    for (int i = 0; i < all.Length; i++)
      if (faces[i] != null)
        all[i] = faces[i].Simplify();
    return Derive(all);
  }
  
  public override IVectorShape Intersect(IVectorShape other)
  {
    if (shape != null && other.Mode != global::Alignment.Cubemap)
      return Derive(shape.Intersect(other));
    IVectorShape cube = ((IVectorTransforms)other).Rotate(accuracy);
    TryExplode();
    IVectorShape[] all = new IVectorShape[6];
    for (var face = Orientation.PositiveX; face <= Orientation.NegativeZ; ++face)
    {
      IVectorShape mine = WithMode(face);
      IVectorShape theirs = cube.WithMode(face);
      if (mine != null && theirs != null)
        all[(int)face] = mine.Intersect(theirs);
    }
    return Derive(all);
  }

  public override IVectorShape Exclude(IVectorShape other)
  {
    if (shape != null && other.Mode != global::Alignment.Cubemap)
      return Derive(shape.Exclude(other));
    IVectorShape cube = ((IVectorTransforms)other).Rotate(accuracy);
    TryExplode();
    IVectorShape[] all = new IVectorShape[6];
    for (var face = Orientation.PositiveX; face <= Orientation.NegativeZ; ++face)
    {
      IVectorShape mine = WithMode(face);
      IVectorShape theirs = cube.WithMode(face);
      if ((mine != null) || (theirs != null))
      {
        if (mine == null)
          all[(int)face] = null;
        else if (theirs == null)
          all[(int)face] = mine;
        else all[(int)face] = mine.Exclude(theirs);
      }
    }
    return Derive(all);
  }
  
  public override IVectorShape Scaled(double amount)
  {
    if (amount == 0)
      return this;
    if (shape != null)
    {
      try
      {
        amount = new CoordinateTransformation(Space, shape.Anchor).Scale(amount);
      }
      catch (GeorefException ex)
      {
        if (Logger.IsEnabled(Log)) Logger.Report(Log, ex);
      }
      return Derive(shape.Scaled(amount));
    }
    TryExplode();
    IVectorShape[] all = new IVectorShape[6];
    for (int i = 0; i < all.Length; i++)
      if (faces[i] != null)
        all[i] = faces[i].Scaled(amount);
    return Derive(all);
  }
  
  public override IVectorShape Invert()
  {
    Explode();
    return this;
  }

  public override void Encode(int version, BinaryStream2 stream)
  {
    TryExplode();
    base.Encode(version, stream);
    ArrayCodec<IVectorShape>.WriteArray(stream, faces);
  }

  public override IVectorShape ChildAt(int index)
    => faces[faceIndices[index]];

  public override int ModeIndex(Orientation orientation)
  {
    for (int i = 0; i < faceIndices.Length; i++)
      if (faceIndices[i] == (int)orientation)
        return i;
    return -1;
  }

  public override IVectorShape Rotate(double value = 0)
    => shape == null || accuracy == value ? this : ((IVectorTransforms)shape).Rotate(value);

  public override IVectorShape Extrude(CoordinateTransformation operation, double value = 0,
    GeocentricTransform transform = null, Corner corner = default(Corner))
  {
    if (shape == null) return null;
    IVectorShape result = ((IVectorTransforms)shape).Extrude(operation, value, transform, corner);
    return result == null ? null : ((IVectorTransforms)result).Rotate(value);
  }


  protected override IVectorShape TransformByFace(CoordinateSystem space)
    => new CubeShape(shape, accuracy, space.WithProjection(Orientation.NegativeZ), FillBrush, faces);


  protected override IVectorShape TransformByLabel(ArrayReader filter)
    => new CubeShape(shape, accuracy, StrokeColor, filter, faces);


  [Constructor]
  public CubeShape() : base(Descriptor, null, null)
  {
    shape = null;
    accuracy = 0;
  }

  internal CubeShape(IVectorShape shape, double accuracy, CoordinateSystem space, ArrayReader filter, IVectorShape[] all)
    : base(Descriptor, space, filter)
  {
    this.shape = shape;
    this.accuracy = accuracy;
    faces = all;
  }

  /// <summary>
  ///   Explode if we have a child shape.
  /// </summary>
  private void Explode()
  {
    if (faceIndices != null) return;

    bool fresh = faces == null;
    if (fresh) faces = new IVectorShape[6];
    IIndexedList<int> indices = new ArrayList<int>(12);
    try
    {
      if (fresh && shape != null)
        for (int i = 0; i < faces.Length; i++)
          faces[i] = ((IVectorTransforms)shape).Extrude(
            new CoordinateTransformation(shape.Anchor, shape.Anchor.WithProjection((Orientation)i)), accuracy);
    }
    finally
    {
      // A face whose extrusion failed stays empty; the indices always match the faces.
      for (int i = 0; i < faces.Length; i++)
        if (faces[i] != null)
          indices.Add(i);
      faceIndices = indices.ToArray();
    }
  }

  private void TryExplode()
  {
    try
    {
      Explode();
    }
    catch (GeorefException ex)
    {
      if (Logger.IsEnabled(Log)) Logger.Report(Log, ex);
    }
  }


  private IVectorShape Derive(IVectorShape other)
  {
    if (shape == other) return this;
    return new CubeShape(other, accuracy, other.Anchor.WithProjection(Orientation.NegativeZ), other.Alignment, null);
  }
  
  private IVectorShape Derive(IVectorShape[] all)
  {
    bool unchanged = true;
    for (int i = 0; i < all.Length; i++)
      if (all[i] != faces[i])
      {
        unchanged = false;
        break;
      }
    return unchanged ? this : new CubeShape(shape, accuracy, Space, Filter, all);
  }
}
