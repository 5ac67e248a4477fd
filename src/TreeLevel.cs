using System;

/// <summary>One level of an ITree, as bound to a map view.</summary>
internal sealed class TreeLevel
{
    /// <summary>The margin, in texels, on each side of a tile.</summary>
    public readonly int Left;

    /// <summary>The number of levels below this one, itself included.</summary>
    public readonly int Height;

    public TreeLevel(int left, int height)
    {
        Left = left;
        Height = height;
    }
}
