/// <summary>A component showing one line of text in its primary font, inside the base padding.</summary>
internal abstract class TextWidget : GuiComponent
{
    private string shownText;

    /// <summary>The y the text is drawn at.</summary>
    protected int TextTop;

    /// <summary>Called after <see cref="GuiComponent.Text"/> has been given a new value.</summary>
    protected virtual void OnTextChanged()
    {
    }

    /// <summary>The text's width and one line of the font, plus the base padding; TextTop is set to the top padding.</summary>
    protected override Size2 ComputePosition()
    {
        Size2 result = base.ComputePosition();
        TextTop = baseSize.Top;
        if (primaryBuffer == null)
            return result;
        int width = TextMeasure.MeasureWidth(primaryBuffer, Text ?? "", 0, -1) + baseSize.Horizontal;
        int height = TextMeasure.MeasureLineHeight(primaryBuffer) + baseSize.Vertical;
        return result.Max(new Size2(width, height));
    }

    internal override void MarkLayoutDirty()
    {
        // The Text setter marks the layout dirty; a differing text is reported once.
        if (!StringUtil.Equals(shownText, Text))
        {
            shownText = Text;
            OnTextChanged();
        }
        base.MarkLayoutDirty();
    }
}
