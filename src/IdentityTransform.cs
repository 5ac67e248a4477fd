/// <summary>The transform that leaves every point as it is.</summary>
internal sealed class IdentityTransform : CopyableTransform
{
    public static readonly ReadContext Descriptor = new ComponentFormatOf<IdentityTransform>("DatumTransform_Identity", 26);

    public static readonly IdentityTransform Instance = new IdentityTransform();

    /// <summary>Like every datum transform, takes (latitude, longitude, height) and returns (longitude, latitude, height).</summary>
    public override Vector3 Transform(double x, double y, double z) => new Vector3(y, x, z);

    public override ICopyable Inverse() => this;

    public override ICopyable Merge(ICopyable other) => other ?? this;

    public override bool Equals(ICopyable other) => other is IdentityTransform;

    public override ConfigValue ToConfig() => TransformConfigurator.Instance.GetInstance().IdentityType.CreateValue().NewInstance().Resolve(this);

    public IdentityTransform() : base(Descriptor)
    {
    }
}
