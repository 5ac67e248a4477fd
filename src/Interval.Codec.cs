/// <summary>The binary serializer of intervals.</summary>
internal partial struct Interval
{
    public static readonly SerializerBase<Interval> Codec = new IntervalCodec();
}
