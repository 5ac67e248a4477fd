/// <summary>Point members used by the config language's syntax nodes.</summary>
internal partial struct Point
{
    /// <summary>The range of nodes made by the program itself rather than parsed from a script.</summary>
    public static readonly Point Internal = new Point(-1, -1);

    /// <summary>True when this (non-empty) range covers the whole of <paramref name="position"/>.</summary>
    public bool Covers(Point position)
    {
        return !IsEmpty && position.Start >= Start && position.End <= End;
    }
}
