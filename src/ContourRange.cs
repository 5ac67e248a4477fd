[Inline, Tag, Flag]
internal partial struct ContourRange : System.IEquatable<ContourRange>
{
  /// <summary>
  /// Values inside this interval get index 0 from IndexOf; step sets the width of each band outside
  /// it.
  /// </summary>
  public readonly Interval range;
  public readonly double step;

  public static IBinder<ContourRange> Descriptor =>
    ContourRangeSerializer.Instance.GetInstance();

  public static IBinder<Priority3> EnumDescriptor =>
    enumDescriptor.GetInstance();

  /// <summary>
  /// Distance is measured from the nearer bound, so it is negative below Min and positive above
  /// Max. With step 0 only the side is reported, e.g. range [10, 20] and value 25 give 1. Otherwise
  /// the distance in steps is quantized, e.g. step 5 and value 32 give 2.4 before Quantize.
  /// </summary>
  [HotPath]
  public int IndexOf(double value)
  {
    if (value < range.Min)
    {
      value -= range.Min;
    }
    else if (value > range.Max)
    {
      value -= range.Max;
    }
    else
    {
      return 0;
    }

    if (step == 0.0)
    {
      return MathUtil.Sign(value);
    }

    value /= step;
    return (int)MathUtil.Quantize(value);
  }

  public ContourRange(Interval range, double step = 0.0)
  {
    this.range = range;
    this.step = step;
  }

  /// <summary>
  /// Builds the enum binder for the three contour values; the singleton below wraps this factory
  /// method.
  /// </summary>
  private static IBinder<Priority3> CreateEnumDescriptor()
  {
    IBuilder<Priority3>
      builder =
        EnumFactory<Priority3>.NewBuilder("Tinman.Pixel.Contour.Value", (TinmanModule)TerrainCacheConfig.Instance,
        null, null, false);
    builder.AddItem("Elevation", Priority3.Elevation, null);
    builder.AddItem("Slope", Priority3.Slope, null);
    builder.AddItem("Material", Priority3.Material, null);
    return builder.Build(false, false);
  }
  private static readonly SingletonBase<IBinder<Priority3>> enumDescriptor =
    new FactorySingleton<IBinder<Priority3>>(new FactoryMethod<IBinder<Priority3>>(CreateEnumDescriptor));
}
internal sealed class ContourRangeSerializer : DescriptorBase<ContourRange>
{
  private readonly ClassType schema;
  public override ConfigType Schema => schema;
  public override ConfigValue Serialize(ContourRange contour)
  {
    return
      schema.Prototype().NewInstance().SetNumber("from", contour.range.Min).SetNumber
      ("to", contour.range.Max).SetNumber("step", contour.step);
  }
  protected override ContourRange Deserialize(ConfigValue value)
  {
    // Only records of this exact schema are read; any other type goes to the base class.
    if ((object)value.ValueType == (object)schema)
    {
      double from = value.GetNumber("from");
      double to = value.GetNumber("to");
      double step = value.GetNumber("step");
      return new ContourRange(Interval.Create(from, to), step);
    }
    return base.Deserialize(value);
  }
  [Constructor]
  public ContourRangeSerializer()
  {
    // All three fields are numbers with no default and no constraint.
    schema =
      ClassType.NewBuilder("Tinman.Pixel.Contour.Range", (TinmanModule)TerrainCacheConfig.Instance).Field("step",
      ConfigType.Number, null).Field("from", ConfigType.Number, null).Field("to", ConfigType.Number,
      null).Build();
  }
  internal static readonly SingletonBase<ContourRangeSerializer> Instance = new DefaultSingleton<ContourRangeSerializer>();
}
