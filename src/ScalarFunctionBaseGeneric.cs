/// <summary>
/// Base for nodes that wrap one inner function held in Noise and serialized as a single object.
/// Subclasses call the base Decode and Encode before handling their own fields, so the inner object
/// always comes first in the stream. The node counts as constant when the inner node is absent or
/// numeric.
/// </summary>
internal abstract class ScalarFunctionBaseGeneric<T> : ScalarNodeBase where T : class, IValueMarker
{
    protected T Noise;

    public override bool IsConstant => Noise == null || Noise.IsNumeric;

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        Noise = (T)reader.ReadObject();
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        if (!(other is ScalarFunctionBaseGeneric<T> node)) return false;
        if (!EqualityHelper<IValueMarker>.AreEqual(Noise, node.Noise)) return false;
        return true;
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        writer.WriteObject((ISerializable)Noise);
    }

    internal ScalarFunctionBaseGeneric(ReadContext format) : base(format)
    {
    }

    internal ScalarFunctionBaseGeneric(ReadContext format, T noise) : base(format)
    {
        Noise = noise;
    }
}
