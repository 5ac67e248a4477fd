internal sealed partial class BufferArray
{
    /// <summary>Same as <see cref="From(SampleLevel)"/>: the array takes ownership of the level.</summary>
    public static BufferArray Wrap(SampleLevel level) => From(level);

    /// <summary>Same as <see cref="From(SampleLevel[])"/>: the array takes ownership of the levels.</summary>
    public static BufferArray Wrap(SampleLevel[] levels) => From(levels);
}
