/// <summary>
/// Supplies ImageVisual with a frame value, starting at -1, and a texture-coordinate swizzle that
/// starts as the identity order 0,1,2,3.
/// </summary>
internal sealed class MotionClip : StampedBase
{
    public MotionClip()
    {
        this.texCoords = new IntVector4(0, 1, 2, 3);
        this.frame = -1L;
    }

    private IntVector4 texCoords;
    private long frame;

    public IntVector4 TexCoords
    {
        get
        {
            return this.texCoords;
        }
    }

    public long Frame
    {
        get
        {
            return this.frame;
        }
    }
}
