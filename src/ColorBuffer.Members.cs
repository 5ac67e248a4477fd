/// <summary>The names the canvas code uses for the buffer's size and clearing.</summary>
internal sealed partial class ColorBuffer
{
    public int anbj => Width4;

    public int anaz => Height4;

    /// <summary>Clears the area to transparent (see <see cref="SampleBuffer{T}.Resize"/>).</summary>
    public void __nc1f2b4b3c8d9f1c2cb5cc969(int x, int y, int width, int height, int step)
    {
        Resize(x, y, width, height, step);
    }

    /// <summary>The width by height part of the buffer at (x, y) (see Crop).</summary>
    public IGridLayout2 __n6e7764f15b5d61d6533bf779(int x, int y, int width, int height) => Crop(x, y, width, height);

    /// <summary>True when every sample equals the value (see IsUniform).</summary>
    public bool xic(long value) => IsUniform(value);

    /// <summary>Reads back samples written by Scan, placing them at (x, y) (see Decode).</summary>
    public void __ncaf12c721fcd3d71db3293f7(ByteBuffer data, int x, int y) => Decode(data, x, y);

    /// <summary>Number of levels that a scan covers; a colour buffer has no mipmaps.</summary>
    int IScanner.Count => 1;

    /// <summary>Reads back samples written by Scan, placing them at (x, y).</summary>
    void IScanner.Prepare(ByteBuffer buffer, int x, int y) => Decode(buffer, x, y);

    /// <summary>Stores a row of pixels (see AssignRow).</summary>
    public void __ncef64f69f5962cd606721406(int row, AudioChunk chunk) => AssignRow(row, chunk);

    /// <summary>Writes the buffer as a PXB file (see WriteFile).</summary>
    public void WriteTo(FilePath path) => WriteFile(path);
}
