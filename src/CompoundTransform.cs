/// <summary>Two transforms applied one after the other.</summary>
internal sealed class CompoundTransform : CopyableTransform
{
    public static readonly ReadContext Descriptor = new ComponentFormatOf<CompoundTransform>("DatumTransform_Compound", 24);

    private ICopyable first;
    private ICopyable second;

    public override bool IsOpen => first.IsOpen ^ second.IsOpen;

    public override Vector3 Transform(double x, double y, double z)
    {
        Vector3 p = first.Transform(x, y, z);
        return second.Transform(p.Y, p.X, p.Z);
    }

    /// <summary>The inverses of both parts, in reverse order.</summary>
    public override ICopyable Inverse() => new CompoundTransform(second.Inverse(), first.Inverse());

    public override bool Equals(ICopyable other)
    {
        CompoundTransform compound = other as CompoundTransform;
        return compound != null && first.Equals(compound.first) && second.Equals(compound.second);
    }

    public override int GetHashCode() => HashCodeCombiner.MixInt(first.GetHashCode(), second.GetHashCode());

    public override ConfigValue ToConfig() => TransformConfigurator.Instance.GetInstance().CompoundType.CreateValue().NewInstance().SetConfigured("first", first).SetConfigured("second", second).Resolve(this);

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        first = (ICopyable)stream.ReadObject();
        second = (ICopyable)stream.ReadObject();
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        stream.WriteObject(first);
        stream.WriteObject(second);
    }

    public CompoundTransform() : base(Descriptor)
    {
    }

    public CompoundTransform(ICopyable first, ICopyable second) : base(Descriptor)
    {
        this.first = first;
        this.second = second;
    }
}
