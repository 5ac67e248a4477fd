internal sealed class TextRunStyle : StampedBase
{
    public TextRunStyle()
    {
        // The end starts at -1 and the paint at the default font.
        this.end = -1L;
        this.paint = FontHandle.Default;
    }

    private long start;
    private TextFlags blend;
    private long end;
    private IComparableKey paint;

    public long Start2
    {
        get
        {
            return this.start;
        }
    }

    public TextFlags Blend2
    {
        get
        {
            return this.blend;
        }
    }

    public long End2
    {
        get
        {
            return this.end;
        }
    }

    public IComparableKey Paint
    {
        get
        {
            return this.paint;
        }
    }
}
