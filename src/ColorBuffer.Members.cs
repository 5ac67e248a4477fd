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
}
