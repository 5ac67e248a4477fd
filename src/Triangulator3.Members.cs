internal sealed partial class Triangulator3
{
    /// <summary>The ring of vertices around a sector (GetSectorVertices); returns the count.</summary>
    public int GetVertices(int sector, int[] vertices) => GetSectorVertices(sector, vertices);

    /// <summary>The four corners of the quarter fan of a sector's child (FanLeaf); returns its fallback bits.</summary>
    public int GetVertices(int sector, int childIndex, out IntVector4 corners) => FanLeaf(sector, childIndex, out corners);

    public int GetCorners(int sector, int childIndex, out IntVector4 corners) => FanLeaf(sector, childIndex, out corners);

    public int GetQuad(int sector, int childIndex, out IntVector4 corners) => FanLeaf(sector, childIndex, out corners);

    public int GetCollapse(int sector, int childIndex, out IntVector4 corners) => FanLeaf(sector, childIndex, out corners);

    public void Emit(int sector) => EmitLeaf(sector);

    public void Emit(int sector, int childIndex) => EmitSectorLeaf(sector, childIndex);

    /// <summary>Closes the open strip and returns the index count written so far (CloseStrip).</summary>
    public int CurrentIndex() => CloseStrip();

    public void End() => Finish();

    /// <summary>Decodes an index buffer into a triangle list (Decode).</summary>
    public ArrayList<int> Build(IndexBuffer2 source, bool flip = false, IReadOnlyArray<int> ranges = null, ArrayList<int> output = null)
        => Decode(source, flip, ranges, output);
}
