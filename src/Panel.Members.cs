/// <summary>The wheel scrolling a panel does itself, and the input an enclosing panel forwards to it.</summary>
internal partial class Panel
{
    /// <summary>The panel holding the children: this one, or null once disposed (a child's handler may dispose it mid-dispatch).</summary>
    protected Panel Host => children != null ? this : null;

    /// <summary>
    /// Input an enclosing panel forwards after its own children passed on it, with the pointer in
    /// this panel's coordinates; it is marked with flags and only scrolls this panel, so the
    /// children do not see it twice.
    /// </summary>
    public bool DispatchInput(ShaderOperand input, bool byLines, CodeFlags flags)
    {
        return HandleScroll(input.WithFlags(input.Flags | flags), byLines, CodeFlags.Wheel);
    }

    /// <summary>
    /// A wheel event (taken only when kinds holds Wheel) scrolls the content against its delta, in
    /// lines of the primary font when byLines, else in pixels. True when the position moved.
    /// </summary>
    protected bool HandleScroll(ShaderOperand input, bool byLines, CodeFlags kinds)
    {
        if ((kinds & CodeFlags.Wheel) == 0 || input.Stage != ProcessingStage.Scrolled)
            return false;
        int step = byLines && primaryBuffer != null ? primaryBuffer.LineHeight : 1;
        int x = ScrollX;
        int y = ScrollY;
        // Turning the wheel up (positive delta) shows what lies above.
        ScrollX = x - input.Delta.X * step;
        ScrollY = y - input.Delta.Y * step;
        return ScrollX != x || ScrollY != y;
    }
}
