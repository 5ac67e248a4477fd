internal partial struct Size2
{
    /// <summary>As the place of an item among its siblings (such as an overload in its set): the index, X.</summary>
    public int Index => X;

    /// <summary>As the place of an item among its siblings: the number of siblings, Y.</summary>
    public int Count => Y;
}
