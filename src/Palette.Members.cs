/// <summary>The colours of the palette under the roles the widgets draw with.</summary>
internal sealed partial class Palette
{
    public long PrimaryText => Text;

    /// <summary>Text of the focused (topmost) widget.</summary>
    public long ActiveForeground => Highlight;

    /// <summary>Fill of a pressed or active widget.</summary>
    public long ActiveBackground => Accent;

    /// <summary>Fill of a hovered widget.</summary>
    public long HoverBackground => SurfaceRaised;

    /// <summary>Fill of every other row.</summary>
    public long AlternateBackground => BackgroundShade;

    /// <summary>Fill of panel content, buttons and tracks.</summary>
    public long Surface => BackgroundShade;

    public long Outline => Border;

    /// <summary>Colour of frame icons (a panel's arrow).</summary>
    public long Frame => Muted;

    /// <summary>Fill of a selected row or text, as of an active widget.</summary>
    public long Selection => Accent;

    /// <summary>A shade of the background, as behind the text being edited.</summary>
    public long Shade => BackgroundShade;
}
