/*
 * A labelled on/off switch with optional input-filter text on its right. Its box and icon sizes
 * come from a CheckboxPainter built in BuildRenderTargets from the primary font's line height, and
 * ComputePosition and Draw both measure from that painter. Keys and clicks set or toggle
 * IsChecked, and every change calls Register(true). The label is stored raw and shown localized
 * through labelText.
 */
using System;

internal sealed partial class ToggleSwitch : ToggleView, ITaggedText
{
    static ToggleSwitch()
    {
        style = new StyleSelector("SwitchButton");
    }

    public override StyleSelector Theme
    {
        get
        {
            return style;
        }
    }

    public string Label
    {
        get
        {
            return label;
        }
        set
        {
            // Null becomes empty, and an unchanged label raises nothing.
            string text = StringUtil.OrEmpty(value, "");

            if (text.Equals(label))
            {
                return;
            }

            label = text;
            RaiseChanged(CaseKind.Ceiling);
            UpdateLabel();
        }
    }

    protected override void RegisterForUpdate()
    {
        IsChecked = !IsChecked;
    }

    protected override int ComputeZOrder()
    {
        return LayoutMath.Center(((GuiComponent)this).Position.Y, painter.Width);
    }

    protected override Size2 ComputePosition()
    {
        // With a painter width of 16 and no label or filter, the size is 36 by 20; the label and
        // filter each add their measured width plus 6, and the base size acts as a minimum.
        var width = painter.Width * 2 + 4;

        if (!StringUtil.IsNullOrEmpty(labelText))
        {
            width += TextMeasure.Measure(primaryBuffer, labelText) + 6;
        }

        if (!((GuiComponent)this).InputFilter.IsEmpty)
        {
            width += TextMeasure.Measure(secondaryBuffer, ((GuiComponent)this).InputFilter.ToString()) + 6;
        }

        var height = painter.Width + 4;
        return base.ComputePosition().Max(width, height);
    }

    protected override bool TryHandleInput(ShaderOperand input)
    {
        if (input.Stage == ProcessingStage.Pressed)
        {
            switch (input.Register)
            {
                case KeyCode.Enter:
                case KeyCode.Space:
                    IsChecked = !IsChecked;
                    return true;

                case KeyCode.Right:
                    IsChecked = true;
                    return true;

                case KeyCode.Left:
                    IsChecked = false;
                    return true;
            }
        }

        return false;
    }

    protected override bool HandleFocusInput(ShaderOperand input)
    {
        if (input.IsSlot(SearchDirection.Forward, CodeFlags.Primary))
        {
            // With no label text, a click always toggles. Otherwise 2*(x-3)/Height picks the zone;
            // with Height 20, x=10 gives 0 (on), x=15 gives 1 (off), and x=30 gives 2 (toggle).
            switch (StringUtil.IsNullOrEmpty(labelText) ? 2 : 2 * (input.Location.X - 3) / painter.Height)
            {
                case 0:
                    IsChecked = true;
                    break;

                case 1:
                    IsChecked = false;
                    break;

                default:
                    IsChecked = !IsChecked;
                    break;
            }

            return true;
        }

        return false;
    }

    protected override void ReleaseResources()
    {
        labelText = default(string);
        label = default(string);
        base.ReleaseResources();
    }

    protected override void Draw(RenderContext context)
    {
        DrawFrame(false, 4);

        // Draw box.
        painter.DrawBox(context, 2, 2, true);

        // Draw switch icon.
        painter.DrawIcon(context, IsChecked ? IconId.Check : IconId.Cross,
            2 + (IsChecked ? 0 : painter.Height - painter.Width), 2);

        // Draw text.
        var left = Width - 6;
        // Text is laid out from the right: the filter text ends 6 pixels from the edge, and the
        // label is aligned in the space left of it.
        var top = LayoutMath.Center(Height, painter.Width);

        if (!((GuiComponent)this).InputFilter.IsEmpty)
        {
            left -= TextMeasure.Measure(secondaryBuffer, ((GuiComponent)this).InputFilter.ToString());
            DrawTextSecondary(((GuiComponent)this).InputFilter.ToString(), left, top, TextFlags.Left | TextFlags.Middle);
        }

        DrawTextPrimary(labelText, RenderContext.AlignX(textAlign, left, painter.Height + 5), top, textAlign | TextFlags.Middle);
    }

    protected override void BuildRenderTargets()
    {
        base.BuildRenderTargets();
        // Only horizontal alignment is kept; Draw adds vertical centring itself.
        textAlign = StyleProperties.TextAlign.Resolve((GuiComponent)this) & (TextFlags.Left | TextFlags.Center);
        int minHeight = LayoutMath.LineHeight(primaryBuffer);
        // The second size is minHeight*32/17 in integer math; a line height of 17 gives 32.
        painter = new CheckboxPainter(renderState, minHeight, (minHeight << 5) / 17);
        // The painter is rebuilt first because localizing the label follows every rebuild.
        UpdateLabel();
    }

    protected override void OnCheckedChanged()
    {
        Register(true);
    }

    private void UpdateLabel()
    {
        labelText = Localize(label);
    }
}
