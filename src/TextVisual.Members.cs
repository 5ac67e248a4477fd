/// <summary>The text's layout: one run per line, measured with the style's font for one render context.</summary>
internal sealed partial class TextVisual
{
    /// <summary>The font the current layout was measured with.</summary>
    private FontHandle layoutFont;

    string INamedNode.Name => Text;

    /// <summary>
    /// The style's font, laying the lines out first when the layout was reset or built for another
    /// context; null without text or font.
    /// </summary>
    private FontHandle EnsureLayout(RenderContext context)
    {
        if (font == null || style == null)
        {
            return null;
        }
        if (runs != null && layoutVersion >= 0 && layoutContext == context && layoutFont != null)
        {
            return layoutFont;
        }
        FontHandle handle = ResourceCacheExtensions.GetOrFallback(context.Resources, style.Paint);
        if (layoutFont != null)
        {
            layoutFont.Dispose();
        }
        layoutFont = handle;
        if (handle == null)
        {
            return null;
        }
        runs = new TextRun[font.LineCount];
        int width = 0;
        for (int line = 0; line < runs.Length; line++)
        {
            string text = font.GetLine(line);
            runs[line] = new TextRun(handle, text, 0, text.Length);
            width = MathUtil.Max(width, runs[line].Advance);
        }
        lineHeight = handle.LineSpacing;
        baseline = handle.Ascent;
        size = new Size2(width, lineHeight * runs.Length);
        layoutContext = context;
        // Counts the builds since the last reset, which set it to -1.
        layoutVersion++;
        return handle;
    }
}
