internal partial struct Size2
{
    /// <summary>As the place of an item among its siblings (such as an overload in its set): the index, X.</summary>
    public int Index => X;

    /// <summary>As the place of an item among its siblings: the number of siblings, Y.</summary>
    public int Count => Y;
}

internal partial struct Size2
{
    /// <summary>As an edge: the start vertex, X.</summary>
    public int From => X;

    /// <summary>As an edge: the end vertex, Y.</summary>
    public int To => Y;

    /// <summary>True when the pair is (x, y).</summary>
    public bool Matches(int x, int y) => X == x && Y == y;

    /// <summary>Dot product with (x, y).</summary>
    public int Dot(int x, int y) => X * x + Y * y;
}
