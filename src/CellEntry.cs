[Tag]
[Flag]
[Inline]
internal partial struct CellEntry : IOrderedSink<CellEntry>, IOrderedValue<CellEntry>, System.IComparable<CellEntry>, System.IEquatable<CellEntry> {
    public static readonly CellEntry Empty;
    public readonly MeshJob Tile;
    public readonly SortableEntry Payload;
    public readonly int Level;
    public bool IsInvalid {
        get {
            // An entry is invalid when no mask bits are set or the face is Orientation.None.
            return Mask == 0 || Face == Orientation.None;
        }
    }
    /// <summary>
    /// Stores the tile job, the sortable payload and the level unchanged; GeometryCache passes the
    /// geometry width as the level.
    /// </summary>
    public CellEntry(MeshJob tile, SortableEntry payload, int level) {
        Tile = tile;
        Payload = payload;
        Level = level;
    }
}
