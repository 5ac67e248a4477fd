/// <summary>A node of an imported model (mesh, part, transform).</summary>
internal interface IElementNode2
{
    /// <summary>The number of drawn parts of this node.</summary>
    int Flags { get; }

    IMemberSymbol GetPart(int index);

    /// <summary>The number of child nodes.</summary>
    int Index { get; }

    IElementNode2 GetChild(int index);

    ScanFlags Options { get; }
}
