/// <summary>The scan members of the buffer and its PXB writer under the name the canvas code calls.</summary>
internal sealed partial class ColorBuffer
{
    /// <summary>Number of levels that a scan covers; a colour buffer has no mipmaps.</summary>
    int IScanner.Count => 1;

    /// <summary>Reads back samples written by Scan, placing them at (x, y).</summary>
    void IScanner.Prepare(ByteBuffer buffer, int x, int y) => Decode(buffer, x, y);

    /// <summary>Writes the buffer as a PXB file (see WriteFile).</summary>
    public void WriteTo(FilePath path) => WriteFile(path);
}
