/// <summary>The style keys under the names the widgets read them by.</summary>
internal static partial class StyleProperties
{
    /// <summary>Translations of display texts, stored per text (the selector names the text).</summary>
    public static readonly StyleKey<string> LocalizedText = new StyleKey<string>("LocalizedText", null);

    [DebugOnly]
    public static readonly StyleKey<bool> DebugShowCapture = new StyleKey<bool>("DebugShowCapture", false);

    public static readonly StyleKey<Size2> ImageSize = new StyleKey<Size2>("ImageSize", Size2.Zero);

    public static StyleKey<IComparableKey> PrimaryFont => TextFont;

    public static StyleKey<IComparableKey> SecondaryFont => TextFontHint;

    public static StyleKey<IComparableKey> Font => TextFont;

    /// <summary>The minimum size of a component.</summary>
    public static StyleKey<Size2> MinimumSize => Size;

    public static StyleKey<Size2> Instance => Size;

    /// <summary>The baseline a component reports to its container.</summary>
    public static StyleKey<int> ZOrder => Baseline;
}
