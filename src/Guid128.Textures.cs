internal partial struct Guid128
{
    /// <summary>The high 64 bits.</summary>
    public long Upper => High;

    /// <summary>The low 64 bits.</summary>
    public long Lower => Low;
}
