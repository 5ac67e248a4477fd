/// <summary>
/// One element of an interleaved vertex: its usage, component type and count, access, and byte offset
/// within the vertex.
/// </summary>
internal partial struct VertexElement
{
    public static readonly VertexElement Position = new VertexElement(Direction2.Position, ColorIndex.Float, 3, Permission.None, 0);
    public static readonly VertexElement Color = new VertexElement(Direction2.Color, ColorIndex.Byte, 4, Permission.Read, 0);

    public readonly Direction2 Usage;
    public readonly ColorIndex Type;
    public readonly int Count;
    public readonly Permission Access;
    public readonly int Offset;

    public VertexElement(Direction2 usage, ColorIndex type, int count, Permission access, int offset)
    {
        Usage = usage;
        Type = type;
        Count = count;
        Access = access;
        Offset = offset;
    }

    /// <summary>The bytes the element takes; the 10-bit types pack up to three components in 4 bytes.</summary>
    public int Size
    {
        get
        {
            switch (Type)
            {
                case ColorIndex.Byte:
                case ColorIndex.SByte:
                    return Count;
                case ColorIndex.Short:
                case ColorIndex.UShort:
                    return 2 * Count;
                case ColorIndex.Int10:
                case ColorIndex.UInt10:
                    return 4;
                default:
                    return 4 * Count;
            }
        }
    }

    /// <summary>This element placed at another offset.</summary>
    public VertexElement WithOffset(int offset) => new VertexElement(Usage, Type, Count, Access, offset);
}
