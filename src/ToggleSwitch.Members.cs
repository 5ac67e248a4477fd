internal sealed partial class ToggleSwitch
{
    private static readonly StyleSelector style;

    /// <summary>The label as set; <see cref="labelText"/> is its localized text.</summary>
    private string label = "";

    private string labelText = "";

    private CheckboxPainter painter;

    /// <summary>The horizontal alignment of the label (Left or Center).</summary>
    private TextFlags textAlign;

    public ToggleSwitch(string label = null, bool isChecked = false) : base(isChecked)
    {
        this.label = StringUtil.OrEmpty(label, "");
    }
}
