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
}
