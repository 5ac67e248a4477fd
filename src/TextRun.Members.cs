internal partial struct TextRun
{
    /// <summary>How far the ink starts right of the pen (negative when it overhangs to the left).</summary>
    public int Indent => this.Glyph.Start;

    /// <summary>The space left above and below the ascent and descenders in the run's height, split in half.</summary>
    public int VerticalPadding => MathUtil.Max(0, this.Width - this.Offset - this.Step) >> 1;
}
