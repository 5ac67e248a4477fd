internal partial struct Point
{
    /// <summary>Number of values in the range (see <see cref="Length"/>).</summary>
    public int Size => Length;
}
