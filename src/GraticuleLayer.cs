/// <summary>
/// Produces a fixed test texture for a cube or rectangle topology. Each of six face images is
/// filled with a background color and tiled with 63-pixel cells. Each cell is colored by the
/// direction vector at its center and labeled with the face name and that vector shifted right by
/// 6, and a small marker sits at every 64-pixel grid point. Tiles are copied from these images into
/// a region's MaskGrid, and single points are sampled by mapping them onto a face. The file also
/// holds VerticalRange, an interval with a signed quantum for integer indexing, plus its config and
/// binary serializers.
/// </summary>
internal sealed class GraticuleLayer : BaseLayer
{
  /// <summary>
  /// One image per cube face, indexed by the orientation's integer value; the array is dropped on
  /// release.
  /// </summary>
  private ColorBuffer[] faces;

  /// <summary>
  /// Only the rectangular flag is saved; the face images are rebuilt in the constructor.
  /// </summary>
  public override ConfigValue ToConfig()
  {
    return
      HeightmapFactory.Serializer.GetInstance().TestOp.Prototype().NewInstance().SetBool
      ("rectangular", Topology == SwitchState.Rectangular).
      Resolve(this);
  }
  public override BufferOptions Flags => BufferOptions.Texture;

  public GraticuleLayer(SwitchState state)
  {
    // Any state other than Cubic is initialized as rectangular.
    if (state == SwitchState.Cubic)
    {
      this.Initialize(SwitchState.Cubic, 513, 0, 0);
    }
    else
    {
      this.Initialize(SwitchState.Rectangular, 0, 513, 513);
    }
    faces = new ColorBuffer[6];
    for (Orientation face = Orientation.PositiveX; face <= Orientation.NegativeZ; face++)
    {
      int index = (int)face;
      ColorBuffer buffer = faces[index] = ColorBuffer.Create(Width, Height);
      buffer.FillValue(-281474976710656L, 0, 0, -1, -1, 1);
      // For each 64-pixel corner past the first row and column, the 63×63 cell above and to the
      // left is filled and labeled. Its color comes from the direction vector 32 pixels in from
      // the corner, with each component scaled by 255/CubeSize.
      for (int top = 0; top < Height; top += 64)
      {
        for (int left = 0; left < Width; left += 64)
        {
          if (left > 0 && top > 0)
          {
            Edge vector = CubemapMath.FaceCoordToVector(left - 32, top - 32, face, CubeSize);
            long color = PackedColor.FromBytes(vector.X * 255 / CubeSize, vector.Y * 255 / CubeSize,
              vector.Z * 255 / CubeSize, 255);
            buffer.FillRect(left - 63, top - 63, 63, 63, color);
            buffer.DrawText(CubemapMath.FaceName(face), left - 38, top - 38, -1L, 0L,
              -281474976710656L);
            // The coordinate label shows the vector divided by 64 through a right shift.
            vector = vector.ShiftRight(6);
            buffer.DrawText(TextBuilder.CreateFormatter("#,#,#").Arg((long)vector.X, NumberStyle.Default).NextArg((long)
              vector.Y, NumberStyle.Default).LastArg((long)vector.Z, NumberStyle.Default), left - 54, top - 58,
              -1L, 0L, -281474976710656L);
          }
        }
      }
      // Markers sit on every multiple of 64, including 0. Each is a 7×7 square, with a 5×5 square
      // of the second color inside it and a center pixel of the first color; markers at the edges
      // fall partly outside the image.
      for (int row = 0; row < Height; row += 64)
      {
        for (int column = 0; column < Width; column += 64)
        {
          buffer.FillRect(column - 3, row - 3, 7, 7, -281474976710656L);
          buffer.FillRect(column - 2, row - 2, 5, 5, -1L);
          buffer.PlotPixel(column, row, -281474976710656L);
        }
      }
    }
  }
  protected override void ReleaseResources()
  {
    faces = null;
    base.ReleaseResources();
  }
  protected override void DrawTileInto(CubemapRect rect, int level, HeightmapRegion region,
    int x, int y, int width, int height, BufferOptions options, bool flip)
  {
    // Copies from the face named by rect, starting at rect's top-left corner, into MaskGrid at x,
    // y; level is passed through.
    faces[(int)rect.Face].CopyTo(region.MaskGrid, x, y, width, height, rect.Left, rect.Top,
      level, 1, ErrorCode.None);
  }
  protected override Sample SampleCell(int x, int y, int z)
  {
    // Maps the integer point onto a face of size CubeSize, then wraps that face's pixel in a
    // Sample with fixed values for the other fields.
    CubeCoord coord = CubemapMath.IntPointToCubeCoord(x, y, z, CubeSize);
    return new Sample(0, faces[(int)coord.Face].GetPixel(coord.X, coord.Y), 0L, 1073741823, 0);
  }
  protected override MirrorMode GetRegionMode(CubemapRect rect, MirrorMode mode)
  {
    // Every region uses MirrorMode.Complete, whatever mode is requested.
    return MirrorMode.Complete;
  }
}

/// <summary>
/// Ascending interval Min..Max. Its quantum is the larger bound magnitude divided by 1073741823,
/// negated when the constructor's from exceeds to.
/// </summary>
[Inline, Tag]
internal struct VerticalRange : System.IEquatable<VerticalRange>
{
  public readonly double Max;
  public readonly double Min;
  private readonly double quantum;
  
  public double Quantum => quantum;
  public static IBinder<VerticalRange> Descriptor => VerticalRangeSerializer.Instance.GetInstance();
  /// <summary>
  /// E.g. (-300, 200) gives 300.
  /// </summary>
  public double Span => MathUtil.Max(-Min, Max);

  [HotPath]
  public VerticalRange ScaleBy(double factor)
  {
    if (Equals(Empty))
    {
      return Empty;
    }

    if ((factor == 1.0))
    {
      return this;
    }

    if ((factor == 0.0))
    {
      return Empty;
    }

    return new VerticalRange(Lower * factor, Upper * factor);
  }

  public double Lower
  {
    // Lower and Upper give the bounds in the order they were passed to the constructor.
    get => (!(quantum < 0.0)? Min : Max);
  }

  public double Upper
  {
    get => (!(quantum < 0.0)? Max : Min);
  }

  [HotPath]
  public VerticalRange ScaleByUnits(UnitOfMeasure source, UnitOfMeasure target = null)
  {
    double scale = 1.0;

    if (source != null)
    {
      scale *= source.Factor;
    }

    if (target != null)
    {
      scale /= target.Factor;
    }

    return ScaleBy(scale);
  }

  [HotPath]
  public VerticalRange Combine(VerticalRange other)
  {
    if (Equals(Empty))
    {
      if (other.Equals(Empty))
      {
        return Empty;
      }

      return other;
    }

    if (other.Equals(Empty))
    {
      return this;
    }

    return new VerticalRange(MathUtil.Min(Min, other.Min), MathUtil.Max(Max, other.Max));
  }

  [HotPath]
  public long ValueToIndex(double value)
  {
    return (long)(value / quantum + 0.5);
  }

  [HotPath]
  public double ValueAt(long index)
  {
    return index * quantum;
  }

  [HotPath]
  public int ToIndex(double value)
  {
    // Uses the same rounding, but clamps to ±1073741823 first so the int cast stays in range.
    return (int)MathUtil.Clamp(value / quantum + 0.5, -1.073741823e+09, 1.073741823e+09);
  }

  public VerticalRange(double from, double to)
  {
    Min = MathUtil.Min(from, to);
    Max = MathUtil.Max(to, from);
    // For Full (-10000, 10000), quantum is 10000/1073741823, so ToIndex(10000) is 1073741823.
    quantum = MathUtil.Max(-Min, Max) / 1.073741823e+09;
    if (from > to)
    {
      quantum = -quantum;
    }
  }
  public override string ToString()
  {
    return TextBuilder.CreateEncoder("VerticalRange[#..#]").NextArg(Min, NumberStyle.Default).LastArg(Max, NumberStyle.Default);
  }
  /// <summary>
  /// Only the bounds are compared, so (a, b) and (b, a) are equal even though their quanta differ
  /// in sign.
  /// </summary>
  public bool Equals(VerticalRange other)
  {
    return Max == other.Max && Min == other.Min;
  }

  public static readonly IDeserializer<VerticalRange> Serializer = new VerticalRangeBinarySerializer();
  public static readonly VerticalRange Full = new VerticalRange(-10000d, 10000d);
  public static readonly VerticalRange Empty = new VerticalRange(0d, 0d);
}
internal sealed class VerticalRangeSerializer : DescriptorBase<VerticalRange>
{
  private readonly ClassType schema;

  public override ConfigType Schema => schema;

  public override ConfigValue Serialize(VerticalRange range)
  {
    // Empty is written as a null config value; Deserialize turns a null record of this schema back
    // into Empty.
    if (range.Equals(VerticalRange.Empty))
    {
      return ConfigValue.NullValue;
    }
    return schema.Prototype().NewInstance().SetNumber("minimum", range.Min).
      SetNumber("maximum", range.Max);
  }
  protected override VerticalRange Deserialize(ConfigValue value)
  {
    if ((object)value.ValueType == (object)schema)
    {
      if (value.IsNull)
      {
        return VerticalRange.Empty;
      }
      double minimum = value.GetNumber("minimum");
      double maximum = value.GetNumber("maximum");
      return new VerticalRange(minimum, maximum);
    }
    return base.Deserialize(value);
  }
  [Constructor]
  public VerticalRangeSerializer()
  {
    schema =
      ClassType.NewBuilder("Tinman.Georef.Vertical.Range", (TinmanModule)TerrainCacheConfig.Instance).Field
      ("minimum", ConfigType.Number, null).Field("maximum", ConfigType.Number,
      null).Build();
  }
  internal static readonly SingletonBase<VerticalRangeSerializer> Instance = new DefaultSingleton<VerticalRangeSerializer>();
}
internal sealed class VerticalRangeBinarySerializer : SerializerBase<VerticalRange>
{
  public override VerticalRange Read(BinaryStream2 stream)
  {
    double minimum = stream.ReadDouble();
    double maximum = stream.ReadDouble();
    return new VerticalRange(minimum, maximum);
  }
  /// <summary>
  /// Only Min and Max are stored, in that order, so a range built descending reads back ascending.
  /// </summary>
  public override void Write(BinaryStream2 stream, VerticalRange range)
  {
    stream.WriteDouble(range.Min);
    stream.WriteDouble(range.Max);
  }
}
