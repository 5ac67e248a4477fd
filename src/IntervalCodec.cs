/// <summary>Writes an interval as its two bounds, Min then Max.</summary>
internal sealed class IntervalCodec : SerializerBase<Interval>
{
    public override Interval Read(BinaryStream2 stream)
    {
        double min = stream.ReadDouble();
        double max = stream.ReadDouble();
        return new Interval(min, max);
    }

    public override void Write(BinaryStream2 stream, Interval value)
    {
        stream.WriteDouble(value.Min);
        stream.WriteDouble(value.Max);
    }
}
