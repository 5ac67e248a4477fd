/*
 * Builds colour palettes from four base packed colours and derives further shades by searching for
 * colours at set perceptual distances. Palettes and blend colours are cached in small arrays whose
 * slots come from long-keyed caches. StyleKey resolves style values by walking from a widget up
 * through its parents, and at each widget it tries selectors from name-plus-variant down to Any
 * before falling back to the key's default. ContentLayout measures and positions a title, hint
 * text and icon lazily behind two dirty flags, and invalidating the measure also invalidates the
 * arrangement. ChoiceBox and CheckBox read styles in BuildRenderTargets, size themselves, map keys
 * and pointer input to state changes, and draw with palette colours.
 */
using System;

[Singleton]
internal sealed partial class Palette
{
    #region Constructors

    /// <summary>
    /// Stores the four base colours, then derives the others in order. Later derivations read
    /// fields set earlier, such as SurfaceRaised from Accent and MutedRaised from BackgroundShade,
    /// so the assignment order must be kept.
    /// </summary>
    private Palette(long text, long foreground, long background, long highlight)
    {
        Text = text;
        Foreground = foreground;
        Background = background;
        Highlight = highlight;
        // Only adjustments 0 to 1000 are tried, so the shade moves one way from Background until
        // it lands nearest a perceptual distance of 0.1 from Background itself.
        BackgroundShade = TestColorConstraint(0.1, Background, Background, 0, 1000);
        // The three-argument overload returns whichever of the two adjusted Background variants
        // (+250 or -250 on the first channel, -500 on the second) is perceptually farther from
        // Background.
        Accent = TestColorConstraint(Background, PackedColor.AdjustChannels(Background, 250, -500), PackedColor.AdjustChannels(Background, -250, -500));
        SurfaceRaised = TestColorConstraint(0.1, Accent, Accent, 0, 1000);
        // Starts from the average of Text and Accent and searches the full -1000..1000 range for
        // the adjustment closest to 0.3 from Background.
        Border = TestColorConstraint(0.3, Background, PackedColor.Average(Text, Accent), -1000, 1000);
        // Overlay is a fixed constant and does not depend on the base colours.
        Overlay = -9187343239835811840L;
        // Muted keeps Text's hue source but moves it within ±750 steps toward a distance of 0.1
        // from Background, and MutedRaised does the same against BackgroundShade.
        Muted = TestColorConstraint(0.1, Background, Text, -750, 750);
        MutedRaised = TestColorConstraint(0.1, BackgroundShade, Text, -750, 750);
        // The subtle variants shift Foreground and Highlight so that each sits about 0.2 from
        // Background, trying non-negative adjustments only.
        ForegroundSubtle = TestColorConstraint(0.2, Background, Foreground, 0, 1000);
        HighlightSubtle = TestColorConstraint(0.2, Background, Highlight, 0, 1000);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns a shared Palette for the four colours, built only on a cache miss, so repeated calls
    /// with the same colours reuse one instance.
    /// </summary>
    [Factory]
    public static Palette Create(long textColor, long foreground, long background, long highlight)
    {
        // Reduces each colour to a 16-bit RGB565 value and packs them with text in the top 16 bits
        // and highlight in the lowest. Colours that round to the same 565 values therefore share a
        // palette even when the full colours differ.
        long unitCombo = (long)PackedColor.ToRgb565(textColor, true) << 48 | (long)PackedColor.ToRgb565(foreground, true) << 32 | (long)PackedColor.ToRgb565(background, true) << 16 | PackedColor.ToRgb565(highlight, true);
        // A negative result is treated as a miss and converted to a slot with -1 - index, so for
        // example -3 becomes slot 2.
        int index = opParams.Fetch(unitCombo);
        if (index < 0)
        {
            index = -1 - index;
            // The new palette overwrites whatever instance earlier occupied that slot, which keeps
            // Instances parallel with the 16-entry key cache.
            Instances[index] = new Palette(textColor, foreground, background, highlight);
        }
        return Instances[index];
    }

    public static void DrawText(RenderContext context, FontHandle font, string text, int x, int y, long baseColor, long highColor, TextFlags align = TextFlags.Left | TextFlags.Top)
    {
        // The blended colour from BlendColor is passed alongside the base colour, so text gets the
        // same highlight treatment as images.
        context.DrawText(font, text, x, y, baseColor, align, BlendColor(baseColor, highColor));
    }

    public static void DrawImage(RenderContext context, Drawable image, Size2 extent, long baseColor, long highColor, TextFlags align = TextFlags.Left | TextFlags.Top)
    {
        // The extent's X and Y are used as the draw position, not as a size.
        DrawFrame(context, image, extent.X, extent.Y, baseColor, highColor, align);
    }

    public static void DrawFrame(RenderContext context, Drawable image, int x, int y, long baseColor, long highColor, TextFlags align = TextFlags.Left | TextFlags.Top)
    {
        long temp;
        // A zero blend skips the silhouette pass. Otherwise the silhouette is drawn first so that
        // the image lands on top of it.
        if ((temp = BlendColor(baseColor, highColor)) != 0L)
        {
            context.DrawSilhouette(image, x, y, align, temp);
        }
        context.Draw(image, x, y, align, baseColor);
    }

    [HotPath]
    public static long BlendColor(long baseColor, long highColor)
    {
        // Packs 24-bit reductions of both colours into one key, with the base in bits 24–47 and
        // the highlight in bits 0–23, for the 256-slot cache.
        long tempKey = (long)PackedColor.ToRgb24(baseColor, true) << 24 | PackedColor.ToRgb24(highColor, true);
        int slot;
        if ((slot = opParamsA.Fetch(tempKey)) < 0)
        {
            slot = -1 - slot;
            // The costly search runs only on a miss. Hits return the stored value from the
            // parallel opParamsCC array.
            opParamsCC[slot] = TestColorOverlapMain(baseColor, highColor);
        }
        return opParamsCC[slot];
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns whichever of the two candidates is perceptually farther from color. When the
    /// distances are equal, otherColor wins.
    /// </summary>
    [HotPath]
    private static long TestColorConstraint(long color, long referenceColor, long otherColor)
    {
        double referenceDistance = PackedColor.PerceptualDistance(color, referenceColor);
        double otherDistance = PackedColor.PerceptualDistance(color, otherColor);
        if (!(referenceDistance > otherDistance))
        {
            return otherColor;
        }
        return referenceColor;
    }

    /// <summary>
    /// Walks 255 candidates blended from highColor toward a fixed colour and keeps the one that is
    /// most nearly equidistant from highColor and baseColor. The winning blend step becomes the
    /// fourth channel of an otherwise-zero colour, scaled by SmoothStep of the remaining error.
    /// </summary>
    [HotPath]
    private static long TestColorOverlapMain(long baseColor, long highColor)
    {
        double bestError = double.MaxValue;
        int result = 0;
        // Steps of 257 from 257 to 65535 give exactly 255 candidates, and the last one is at the
        // full blend value 65535.
        for (int i = 257; i < 65536; i += 257)
        {
            long candidate = PackedColor.Lerp(highColor, -281474976710656L, i);
            double error = MathUtil.Abs(PackedColor.PerceptualDistance(highColor, candidate) -
                                  PackedColor.PerceptualDistance(baseColor, candidate));
            // The test uses not-greater rather than less, so a tie replaces the earlier best and
            // the larger step wins.
            if (!(error > bestError))
            {
                bestError = error;
                result = i;
            }
        }
        // A poor best match yields a different SmoothStep factor than a near-perfect one, so the
        // fourth channel reflects both the chosen step and how well it balanced the two distances.
        return PackedColor.FromChannels(0, 0, 0, (int)(result * MathUtil.SmoothStep(bestError)));
    }

    /// <summary>
    /// Scans every adjustment k from i to j inclusive (2001 candidates with the defaults) and keeps
    /// the one whose distance from reference is closest to amount. Strict less-than makes the
    /// lowest k win a tie, and when i &gt; j the source is returned unchanged.
    /// </summary>
    [HotPath]
    private static long TestColorConstraint(double amount, long reference, long source, int i = -1000, int j = 1000)
    {
        long result = source;
        double bestError = double.MaxValue;
        for (int k = i; k <= j; k++)
        {
            long candidate = PackedColor.AdjustChannels(source, k, 0);
            double error = MathUtil.Abs(amount - PackedColor.PerceptualDistance(reference, candidate));
            if (error < bestError)
            {
                bestError = error;
                result = candidate;
            }
        }
        return result;
    }

    #endregion

    #region Internals

    /// <summary>
    /// Empties both caches and their parallel value arrays so that no slot can return a colour or
    /// palette computed before the reset. Dark is built directly rather than through Create, so it
    /// is not in Instances and survives.
    /// </summary>
    internal static void ResetCaches()
    {
        opParamsA.ReleaseAll();
        for (int i = 0; i < opParamsCC.Length; i++)
        {
            opParamsCC[i] = 0L;
        }
        opParams.ReleaseAll();
        for (int j = 0; j < Instances.Length; j++)
        {
            Instances[j] = null;
        }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Built with the constructor, not Create, so it never enters the palette cache. The
    /// StyleProperties colour defaults read from it.
    /// </summary>
    public static readonly Palette Dark = new Palette(-281474976710656L, PackedColor.FromRgb24(16013312, true), -24460211983936L, -281474976645121L);
    [Singleton]
    private static readonly LongKeyLruCache opParamsA = new LongKeyLruCache(256, 0L);
    private static readonly long[] opParamsCC = new long[256];
    [Singleton]
    private static readonly LongKeyLruCache opParams = new LongKeyLruCache(16, 0L);
    private static readonly Palette[] Instances = new Palette[16];

    #region Properties

    public readonly long Text;
    public readonly long Foreground;
    public readonly long Background;
    public readonly long Highlight;

    public readonly long BackgroundShade;
    public readonly long Accent;
    public readonly long SurfaceRaised;
    public readonly long Border;
    public readonly long Overlay;
    public readonly long Muted;
    public readonly long MutedRaised;
    public readonly long ForegroundSubtle;
    public readonly long HighlightSubtle;

    #endregion

    #region Public Methods

    [Factory]
    public static Palette ForWidget(GuiComponent a) => Create(StyleProperties.TextColor.Get(a), StyleProperties.ForegroundColor.Get(a), StyleProperties.BackgroundColor.Get(a), StyleProperties.HighlightColor.Get(a));

    #endregion

    #endregion
}

[TestHook]
[Flag]
[Inline]
internal partial struct ShadowSpec
{
    #region Constructors

    /// <summary>
    /// A shadow offset in pixels plus the value used as the fourth byte of its colour.
    /// </summary>
    public ShadowSpec(int offset, int alpha)
    {
        this.Offset = offset;
        this.alpha = alpha;
    }

    #endregion

    #region Properties

    public readonly int Offset;
    public readonly int alpha;
    /// <summary>
    /// All bytes are zero except the fourth, which is set to alpha.
    /// </summary>
    public long BlurColor => PackedColor.FromBytes(0, 0, 0, alpha);

    #endregion

    #region Fields

    /// <summary>
    /// One-pixel offset with 96 in the fourth byte, and this is the default of the Shadow style
    /// key.
    /// </summary>
    public static readonly ShadowSpec Standard = new ShadowSpec(1, 96);

    /// <summary>
    /// Zero offset and zero fourth byte. CheckBox still draws the shadow pass for an offset of 0,
    /// because it tests offset &gt;= 0.
    /// </summary>
    public static readonly ShadowSpec Default = default(ShadowSpec);

    #endregion
}

internal static partial class StyleProperties
{
    #region Fields

    /// <summary>
    /// The colour defaults come from Palette.Dark, so these keys resolve to the dark palette when
    /// no widget in the chain sets them.
    /// </summary>
    public static readonly StyleKey<long> BackgroundColor = new StyleKey<long>("BackgroundColor", Palette.Dark.Background);

    public static readonly StyleKey<int> Baseline = new StyleKey<int>("Baseline", 0);

    public static readonly StyleKey<BorderSpec> Border = new StyleKey<BorderSpec>("Border", BorderSpec.None);

    [DebugOnly]
    public static readonly StyleKey<bool> DebugShowBaselines = new StyleKey<bool>("DebugShowBaselines", false);

    [DebugOnly]
    public static readonly StyleKey<bool> DebugShowBounds = new StyleKey<bool>("DebugShowBounds", false);

    [DebugOnly]
    public static readonly StyleKey<bool> DebugShowFocusable = new StyleKey<bool>("DebugShowFocusable", false);

    public static readonly StyleKey<long> ForegroundColor = new StyleKey<long>("ForegroundColor", Palette.Dark.Foreground);

    public static readonly StyleKey<long> HighlightColor = new StyleKey<long>("HighlightColor", Palette.Dark.Highlight);

    public static readonly StyleKey<IComparableKey> Icon = new StyleKey<IComparableKey>("Icon", null);

    public static readonly StyleKey<string> Label = new StyleKey<string>("Label", null);

    public static readonly StyleKey<int> Padding = new StyleKey<int>("Padding", 0);

    /// <summary>
    /// Widgets without their own Shadow style get ShadowSpec.Standard.
    /// </summary>
    public static readonly StyleKey<ShadowSpec> Shadow = new StyleKey<ShadowSpec>("Shadow", ShadowSpec.Standard);

    public static readonly StyleKey<Size2> Size = new StyleKey<Size2>("Size", Size2.Zero);

    public static readonly StyleKey<TextFlags> TextAlign = new StyleKey<TextFlags>("TextAlign", TextFlags.Left | TextFlags.Top);

    public static readonly StyleKey<long> TextColor = new StyleKey<long>("TextColor", Palette.Dark.Text);

    public static readonly StyleKey<IComparableKey> TextFont = new StyleKey<IComparableKey>("TextFont", FontHandle.TextFont);

    public static readonly StyleKey<IComparableKey> TextFontHint = new StyleKey<IComparableKey>("TextFontHint", FontHandle.HintFont);

    #endregion
}

/// <summary>
/// Identifies a style rule by name and optional variant. The hash is computed once at construction,
/// and the default value, Any, has a null name, a null variant and hash 0.
/// </summary>
[TestHook]
[Flag]
[Inline]
internal struct StyleSelector : IEquatable<StyleSelector>
{
    #region Constructors

    public StyleSelector(string name)
    {
        Name = name;
        Variant = null;
        // This keeps a plain-name selector equal in hash to one built with an explicit null
        // variant.
        hash = CalculateHash(name, null);
    }

    public StyleSelector(string name, string variant)
    {
        Name = name;
        Variant = variant;
        hash = CalculateHash(name, variant);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Both parts are compared ordinally, so the comparison is case-sensitive, and two nulls count
    /// as equal.
    /// </summary>
    public bool Equals(StyleSelector other) => StringUtil.SameOrdinal(Name, other.Name) && StringUtil.SameOrdinal(Variant, other.Variant);

    [HotPath]
    public override int GetHashCode() => hash;

    /// <summary>
    /// Produces the next, less specific selector. For example ("Choice", "x") gives "Choice",
    /// "Choice" gives Any, and Any returns false with itself as parent, which ends the lookup loops
    /// in StyleKey.
    /// </summary>
    public bool TryGetParent(out StyleSelector parent)
    {
        if (Variant != null)
        {
            parent = new StyleSelector(Name);
            return true;
        }
        if (Name == null)
        {
            parent = this;
            return false;
        }
        parent = Any;
        return true;
    }

    public override string ToString()
    {
        // Any is shown as a star, while the other branches format the name, or the name and the
        // variant.
        if (Name == null)
        {
            return "*";
        }
        if (Variant == null)
        {
            return TextBuilder.CreateParser("#.*").njh(Name, null);
        }
        return TextBuilder.CreateEncoder("#.#").Append(Name, null).njh(Variant, null);
    }

    [HotPath]
    public StyleSelector WithVariant(string variant)
    {
        if (StringUtil.HasNoText(variant))
        {
            return new StyleSelector(Name);
        }
        return new StyleSelector(Name, variant);
    }

    private static int CalculateHash(string name, string variant)
    {
        // Matches the zero hash of the default value, Any.
        if (name == null && variant == null)
        {
            return 0;
        }
        // Combines the variant into a fixed seed first and then the name. A selector with a null
        // name but a non-null variant therefore still gets a non-zero hash.
        return HashCodeCombiner.CombineString(name, HashCodeCombiner.CombineString(variant, 133565902, true), true);
    }

    #endregion

    #region Fields

    /// <summary>
    /// Left at its default, so its name and variant are null and its hash is 0, which CalculateHash
    /// reproduces.
    /// </summary>
    public static readonly StyleSelector Any;

    #region Properties

    public readonly string Name;
    public readonly string Variant;
    private readonly int hash;

    #endregion

    #endregion
}

[Singleton]
internal sealed partial class StyleKey<T> : ILabeledKey
{
    #region Constructors

    /// <summary>
    /// Pairs a label string with the value returned when no store in the widget chain holds one.
    /// </summary>
    public StyleKey(string a, T b)
    {
        keyName = a;
        defaultValue = b;
    }

    #endregion

    #region Indexer

    [HotPath]
    public T Get(GuiComponent widget) => ValueBox<T>.Unbox(Lookup(widget, widget.ResolvedStyle), defaultValue);

    [HotPath]
    public T GetOr(GuiComponent widget, T fallback) => ValueBox<T>.Unbox(Lookup(widget, widget.ResolvedStyle), fallback);

    [HotPath]
    public T GetFor(GuiComponent a, T b, StyleSelector x) => ValueBox<T>.Unbox(Lookup(a, x), b);
    #endregion

    #region Methods

    /// <summary>
    /// Values set here go under Any, which is the last selector tried at each widget. Any more
    /// specific selector on the same widget therefore takes precedence.
    /// </summary>
    public void Set(GuiComponent widget, T value)
    {
        SetFor(widget, value, StyleSelector.Any);
    }

    /// <summary>
    /// Creates the widget's store on the first write and marks layout dirty, because a style change
    /// can alter size or position.
    /// </summary>
    public void SetFor(GuiComponent widget, T value, StyleSelector style)
    {
        if (widget.Cursor == null)
        {
            widget.Cursor = new StyleStore();
        }
        widget.Cursor.Write(this, ValueBox<T>.Box(value), style);
        widget.MarkLayoutDirty();
    }

    /// <summary>
    /// A widget with no store has nothing to clear, so it returns without marking layout dirty.
    /// Otherwise a null write removes the entry.
    /// </summary>
    public void Clear(GuiComponent widget, StyleSelector style)
    {
        if (widget.Cursor == null)
        {
            return;
        }
        widget.Cursor.Write(this, null, style);
        widget.MarkLayoutDirty();
    }

    /// <summary>
    /// The outer loop walks from the widget through each parent, and the inner loop tries the
    /// selector and then each parent selector down to Any. The nearest widget holding any matching
    /// selector wins, so a child's Any value beats a parent's exact-variant value, and null is
    /// returned when the chain is exhausted.
    /// </summary>
    private object Lookup(GuiComponent widget, StyleSelector style)
    {
        GuiComponent current = widget;
        do
        {
            StyleStore sets;
            if ((sets = current.Cursor) != null)
            {
                StyleSelector spes = style;
                do
                {
                    object found;
                    if ((found = sets.Read(this, spes)) != null)
                    {
                        return found;
                    }
                } while (spes.TryGetParent(out spes));
            }
            current = current.Parent;
        } while (current != null);
        return null;
    }

    #endregion

    #region Fields

    #region Properties

    private readonly T defaultValue;
    private readonly string keyName;
    public string KeyName => keyName;

    #endregion

    #endregion
}

/// <summary>
/// Holds local style values, grouped by style selector and key name.
/// </summary>
internal sealed class StyleStore
{
    #region Fields

    /// <summary>
    /// Two-level map from selector to key label to boxed value. It stays null until the first write
    /// and returns to null when the last value is removed.
    /// </summary>
    private IDictionaryBase<StyleSelector, IDictionaryBase<string, object>> entries;

    #endregion

    #region Methods

    /// <summary>
    /// Gets the local value of a parameter in this widget.
    /// </summary>
    public object Read(ILabeledKey which, StyleSelector style)
    {
        if (entries == null)
        {
            return null;
        }
        // A selector with no inner map means nothing was set for it, so null is returned without a
        // second lookup.
        IDictionaryBase<string, object> subSets = ((IPairCollection<StyleSelector, IDictionaryBase<string, object>>)entries).GetValueOrDefault(style, null);
        if (subSets == null)
        {
            return null;
        }
        // Values are keyed by label only, so two keys with the same label share one entry.
        return ((IPairCollection<string, object>)subSets).GetValueOrDefault(which.Label, null);
    }

    /// <summary>
    /// Sets the local value of a parameter in this widget. A null value removes it.
    /// </summary>
    public void Write(ILabeledKey key, object what, StyleSelector style)
    {
        IDictionaryBase<string, object> values;
        // Removing a value prunes its inner map once empty, and drops the outer map once that
        // empties too, which returns the store to its initial null state.
        if (what == null)
        {
            if (entries == null)
            {
                return;
            }
            values = ((IPairCollection<StyleSelector, IDictionaryBase<string, object>>)entries).GetValueOrDefault(style, null);
            if (values == null)
            {
                return;
            }
            values.RemoveOr(key.Label, null);
            if (values.Length == 0)
            {
                entries.RemoveOr(style, null);
                if (entries.Length == 0)
                {
                    entries = null;
                }
            }
            return;
        }
        if (entries == null)
        {
            // The outer map is created only when a non-null value is first written.
            entries = new ConfigHashMap<StyleSelector, IDictionaryBase<string, object>>(new Equality<StyleSelector>(DefaultEquality<StyleSelector>.Default), 12);
        }
        values = ((IPairCollection<StyleSelector, IDictionaryBase<string, object>>)entries).GetValueOrDefault(style, null);
        if (values == null)
        {
            // Inner maps are created per selector on demand and registered before the value is
            // stored.
            values = new ConfigHashMap<string, object>(StringUtil.knz, StringUtil.koa, 12);
            entries.SetValue(style, values);
        }
        values.SetValue(key.Label, what);
    }

    #endregion
}

/// <summary>
/// Computes sizes and offsets for an optional title, hint text and icon on demand. Both dirty flags
/// start false, so nothing is computed until a setter or ApplyStyle changes a value.
/// </summary>
internal sealed class ContentLayout
{
    #region Fields

    private int width;
    private int height;
    private GuiComponent widget;
    private bool measureDirty;
    private bool arrangeDirty;
    private IComparableKey hintFont;
    private IComparableKey textFont;
    private string text;
    private IComparableKey icon;
    private bool iconLeading;
    private int textBaselineOffset;
    private Size2 textSize;
    private Size2 iconSize;
    private int spacing;
    private Size2 bounds;
    private int titleBaselineOffset;
    private Size2 titleSize;
    private int padding;
    private Size2 textPosition;
    private Size2 iconPosition;
    private Size2 titlePosition;
    private string title;
    private TextFlags alignment;
    private bool reversed;

    #region Properties

    /// <summary>
    /// Size changes affect only placement, so they invalidate the arrangement and leave the
    /// measured sizes intact. An equal value is ignored.
    /// </summary>
    public int Width
    {
        set
        {
            if (value == width)
            {
                return;
            }
            width = value;
            InvalidateArrange();
        }
    }

    public int Height
    {
        set
        {
            if (value == height)
            {
                return;
            }
            height = value;
            InvalidateArrange();
        }
    }

    /// <summary>
    /// Font, text, icon and padding changes alter measured sizes, so they go through
    /// InvalidateMeasure, which also invalidates the arrangement.
    /// </summary>
    public IComparableKey TextFontHint
    {
        set
        {
            if (EqualityHelper<IComparableKey>.AreEqual(value, hintFont))
            {
                return;
            }
            hintFont = value;
            InvalidateMeasure();
        }
    }

    public IComparableKey TextFont
    {
        set
        {
            if (EqualityHelper<IComparableKey>.AreEqual(value, textFont))
            {
                return;
            }
            textFont = value;
            InvalidateMeasure();
        }
    }

    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            // The value is normalized before the ordinal comparison, so setting an equivalent
            // string causes no invalidation.
            string a = StringUtil.OrFallback(value, null);
            if (StringUtil.SameOrdinal(a, text))
            {
                return;
            }
            text = a;
            InvalidateMeasure();
        }
    }

    public IComparableKey Icon
    {
        get
        {
            return icon;
        }
        set
        {
            if (EqualityHelper<IComparableKey>.AreEqual(value, icon))
            {
                return;
            }
            icon = value;
            InvalidateMeasure();
        }
    }

    public bool IconLeading
    {
        set
        {
            if (value == iconLeading)
            {
                return;
            }
            iconLeading = value;
            InvalidateArrange();
        }
    }

    /// <summary>
    /// Measures lazily and returns the total content size, with the widths and spacing summed in X
    /// and the tallest part in Y.
    /// </summary>
    public Size2 LabelBounds
    {
        get
        {
            Measure();
            return bounds;
        }
    }

    public int Padding
    {
        get
        {
            return padding;
        }
        set
        {
            if (value == padding)
            {
                return;
            }
            padding = value;
            InvalidateMeasure();
        }
    }

    /// <summary>
    /// Arranges lazily and returns the hint text's position, which CheckBox uses to place
    /// layout.Text.
    /// </summary>
    public Size2 IconPosition
    {
        get
        {
            Arrange();
            return textPosition;
        }
    }

    /// <summary>
    /// Arranges lazily and returns the icon's position.
    /// </summary>
    public Size2 ArrowPosition
    {
        get
        {
            Arrange();
            return iconPosition;
        }
    }

    /// <summary>
    /// Arranges lazily and returns the title's position.
    /// </summary>
    public Size2 TextPosition
    {
        get
        {
            Arrange();
            return titlePosition;
        }
    }

    public string Title
    {
        get
        {
            return title;
        }
        set
        {
            string a = StringUtil.OrFallback(value, null);
            if (StringUtil.SameOrdinal(a, title))
            {
                return;
            }
            title = a;
            InvalidateMeasure();
        }
    }

    public TextFlags Alignment
    {
        set
        {
            if (value == alignment)
            {
                return;
            }
            alignment = value;
            InvalidateArrange();
        }
    }

    public bool Reversed
    {
        set
        {
            if (value == reversed)
            {
                return;
            }
            reversed = value;
            InvalidateArrange();
        }
    }

    #endregion

    #endregion

    #region Constructors

    public ContentLayout()
    {
        textFont = FontHandle.TextFont;
        hintFont = FontHandle.HintFont;
        textSize = Size2.Zero;
        iconSize = Size2.Zero;
        bounds = Size2.Zero;
        titleSize = Size2.Zero;
        textPosition = Size2.Zero;
        iconPosition = Size2.Zero;
        titlePosition = Size2.Zero;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Updates the layout properties from the given widget's styles.
    /// </summary>
    public void ApplyStyle(GuiComponent a)
    {
        if (!ReferenceEquals(widget, a))
        {
            widget = a;
            InvalidateMeasure();
        }
        // Each assignment goes through a setter that ignores unchanged values, so reapplying the
        // same style does not force remeasuring.
        Padding = StyleProperties.Padding.Get(a);
        TextFont = StyleProperties.TextFont.Get(a);
        TextFontHint = StyleProperties.TextFontHint.Get(a);
        // Center is the fallback when no TextAlign is set, and only the Left and Right bits are
        // kept. Arrange uses its even split unless the result is exactly Left or exactly Right.
        Alignment = StyleProperties.TextAlign.GetOr(a, TextFlags.Center) & (TextFlags.Left | TextFlags.Right);
    }

    /// <summary>
    /// Updates layout properties if needed.
    /// </summary>
    private void Measure()
    {
        if (!measureDirty)
        {
            return;
        }
        measureDirty = false;
        // Relies on ApplyStyle having set widget, since fonts and images are looked up through its
        // render context.
        RenderContext context = widget.RenderContext;
        // Spacing starts at the padding and only grows, taking the title font's leading and the
        // hint run's vertical padding if they are larger.
        spacing = padding;
        int total = 0;
        int maxHeight = 0;
        int count = 0;
        FontHandle font;
        Drawable image;
        // A part is skipped when its string is null or its font lookup fails, and its size is
        // zeroed so that Arrange allots it no width.
        if (title != null && (font = (FontHandle)context.Resources.Lookup(textFont, null)) != null)
        {
            TextRun run = TextMeasure.CreateRun((ICharClassifier)font, title, 0, -1);
            total += run.Advance;
            maxHeight = MathUtil.Max(maxHeight, TextMeasure.GetHeight(font));
            count++;
            spacing = MathUtil.Max(spacing, TextMeasure.Leading((ICharClassifier)font));
            titleSize = new Size2(run.Advance, TextMeasure.GetHeight(font));
            titleBaselineOffset = TextMeasure.MeasureBaseline(font);
        }
        else
        {
            titleBaselineOffset = 0;
            titleSize = Size2.Zero;
        }
        if (text != null && (font = (FontHandle)context.Resources.Lookup(hintFont, null)) != null)
        {
            TextRun run = TextMeasure.CreateRun((ICharClassifier)font, text, 0, -1);
            total += run.Advance;
            maxHeight = MathUtil.Max(maxHeight, TextMeasure.GetHeight(font));
            count++;
            spacing = MathUtil.Max(spacing, run.VerticalPadding);
            textSize = new Size2(run.Advance, run.Offset + 2 * run.VerticalPadding);
            // The hint's baseline offset is the negated run extent, while the title takes the font
            // baseline.
            textBaselineOffset = -run.Extent;
        }
        else
        {
            textBaselineOffset = 0;
            textSize = Size2.Zero;
        }
        if (icon != null && (image = (Drawable)context.Resources.Lookup(icon, null)) != null)
        {
            iconSize = image.Size;
            total += iconSize.X;
            // The icon is measured last so that its height can include spacing on both sides,
            // using the spacing the texts already raised.
            maxHeight = MathUtil.Max(maxHeight, iconSize.Y + 2 * spacing);
            count++;
        }
        else
        {
            iconSize = Size2.Zero;
        }
        // Turns the part count into a gap count without going negative. With no parts the bounds
        // are 2 × spacing wide and 0 high.
        count = MathUtil.Max(0, count - 1);
        total += (2 + count) * spacing;
        bounds = new Size2(total, maxHeight);
    }

    /// <summary>
    /// Places the parts left to right as leading icon, title, hint text, then trailing icon, and
    /// distributes the slack by alignment. Reversed moves the before-slack to after the leading
    /// icon and inserts the after-slack between title and hint.
    /// </summary>
    private void Arrange()
    {
        if (!arrangeDirty)
        {
            return;
        }
        arrangeDirty = false;
        Measure();
        int position, extent;
        // Slack can be negative, which shifts the content left.
        int slack = height - bounds.X;
        int before;
        int after;
        switch (alignment)
        {
            case TextFlags.Left:
                before = 0;
                after = slack;
                break;
            case TextFlags.Right:
                before = slack;
                after = 0;
                break;
            default:
                // The even split gives any odd pixel to the after side, so a slack of 7 gives 3
                // before and 4 after.
                before = slack / 2;
                after = slack - before;
                break;
        }
        extent = MathUtil.Max(width, bounds.Y);
        position = spacing;
        if (!reversed)
        {
            position += before;
        }
        if (iconLeading)
        {
            // The leading icon is centred by rounding down, while title, hint and trailing icon
            // add 1 first and round up. With an extent of 20 and a height of 13, the leading icon
            // sits at 3 and the others at 4.
            iconPosition = new Size2(position, extent - iconSize.Y >> 1);
            if (iconSize.X > 0)
            {
                position += iconSize.X + spacing;
            }
        }
        if (reversed)
        {
            position += before;
        }
        titlePosition = new Size2(position, titleBaselineOffset + (extent - titleSize.Y + 1 >> 1));
        // A gap is added only after a part that has width, so absent parts take no space.
        if (titleSize.X > 0)
        {
            position += titleSize.X + spacing;
        }
        if (reversed)
        {
            position += after;
        }
        textPosition = new Size2(position, textBaselineOffset + (extent - textSize.Y + 1 >> 1));
        if (textSize.X > 0)
        {
            position += textSize.X + spacing;
        }
        if (!iconLeading)
        {
            iconPosition = new Size2(position, extent - iconSize.Y + 1 >> 1);
        }
    }

    /// <summary>
    /// Measure changes always invalidate the arrangement, because positions depend on measured
    /// sizes.
    /// </summary>
    private void InvalidateMeasure()
    {
        measureDirty = true;
        InvalidateArrange();
    }

    private void InvalidateArrange()
    {
        arrangeDirty = true;
    }

    #endregion
}

/// <summary>
/// Shows a set of labelled choices either as side-by-side columns or as stacked rows with a check
/// column. SelectedIndex holds the chosen one and is clamped to the list.
/// </summary>
internal sealed class ChoiceBox : GuiComponent
{
    #region Private

    protected override int ComputeZOrder()
    {
        if (vertical)
        {
            // In column mode the reference line is one pixel below the font baseline plus its
            // descent, and in row mode it is derived from the row height.
            return 1 + TextMeasure.MeasureBaseline(primaryBuffer) + primaryBuffer.Descent;
        }
        return 2 + ChoiceRowMetrics.MaxRowHeight(choiceRowHeight, choiceRowHeight);
    }

    /// <summary>
    /// Finds the widest label first. In row mode it also sets choiceRowHeight and creates
    /// checkPainter, which Draw and pointer handling depend on, so this must run before them.
    /// </summary>
    protected override Size2 ComputePosition()
    {
        Size2 result = base.ComputePosition();
        int labelWidth = 0;
        for (int i = 0; i < choicesCollection.Length; i++)
        {
            labelWidth = MathUtil.Max(labelWidth, TextMeasure.MeasureAdvance((ICharClassifier)primaryBuffer, choicesCollection.GetAt(i).ResolveText(this), 0, -1));
        }
        if (vertical)
        {
            // Each column is the widest label plus 2 and twice the font leading, and the total
            // width is that times the number of choices.
            labelWidth += 2 + 2 * TextMeasure.Leading((ICharClassifier)primaryBuffer);
            result = new Size2(choicesCollection.Length * labelWidth, TextMeasure.GetHeight(primaryBuffer) + 2);
        }
        else
        {
            int rowHeight = ChoiceRowMetrics.RowHeight(primaryBuffer);
            choiceRowHeight = rowHeight;
            checkPainter = new CheckboxPainter(renderState, rowHeight, choicesCollection.Length * choiceRowHeight);
            labelWidth = MathUtil.Max(labelWidth, rowHeight);
            // The result is raised to at least the painter width plus label width plus 10, by the
            // painter height plus 4.
            result = result.Max(checkPainter.Width + labelWidth + 10, checkPainter.Height + 4);
        }
        return result;
    }

    protected override bool TryHandleInput(ShaderOperand input)
    {
        // Keys are handled only without Shift, Control or Alt. Moves go through the clamping
        // setter, so Up on index 0 gives -1 and clears the selection, and Down on the last index
        // stays there.
        if (input.Stage == ProcessingStage.KeyDown && input.LacksFlags(CodeFlags.Shift | CodeFlags.Control | CodeFlags.Alt))
        {
            switch (input.Register)
            {
                case KeyCode.Up:
                case KeyCode.Left:
                    SelectedIndex = choice - 1;
                    return true;
                case KeyCode.Down:
                case KeyCode.Right:
                    SelectedIndex = choice + 1;
                    return true;
                case KeyCode.Home:
                    SelectedIndex = 0;
                    return true;
                case KeyCode.End:
                    SelectedIndex = choicesCollection.Length - 1;
                    return true;
                case KeyCode.D0:
                    // The 0 key selects the tenth choice, clamped to the last one when there are
                    // fewer.
                    SelectedIndex = 9;
                    return true;
                case KeyCode.D1:
                case KeyCode.D2:
                case KeyCode.D3:
                case KeyCode.D4:
                case KeyCode.D5:
                case KeyCode.D6:
                case KeyCode.D7:
                case KeyCode.D8:
                case KeyCode.D9:
                    // Digit keys are taken relative to D1, so D1 selects index 0.
                    SelectedIndex = (int)input.Register - (int)KeyCode.D1;
                    return true;
            }
        }
        return false;
    }

    protected override bool HandleFocusInput(ShaderOperand input)
    {
        // A primary press, or a pointer move with only the primary button held, opens the box and
        // selects the choice under the pointer.
        if (input.IsSlot(SearchDirection.Primary, CodeFlags.None) || input.Stage == ProcessingStage.PointerMove && input.Flags == CodeFlags.PrimaryButton)
        {
            Open();
            if (vertical)
            {
                // Maps x to a column, so with Width 300, three choices and x = 150 the result is
                // 450 / 300 = 1. Out-of-range results are clamped by the setter.
                SelectedIndex = input.First.X * choicesCollection.Length / Width;
            }
            else
            {
                // Integer division truncates toward zero, so y = 25 with 12-pixel rows selects row
                // 2, and a small negative y still gives row 0.
                SelectedIndex = input.First.Y / choiceRowHeight;
            }
            return true;
        }
        return base.HandleFocusInput(input);
    }

    protected override void ReleaseResources()
    {
        choicesCollection = null;
        activeChoice = null;
        base.ReleaseResources();
    }

    protected override void Draw(RenderContext context)
    {
        // Column mode draws labels centred in equal-width columns with separators between them.
        // Row mode draws labels beside the check column and marks the selected row. In both modes
        // the selected label uses the palette's Text colour and the others use Overlay.
        DrawFrame(vertical, 4);
        int selected = SelectedIndex;
        if (vertical)
        {
            if (choicesCollection.Length > 0)
            {
                int columnWidth = Width / choicesCollection.Length;
                long separatorColor = SelectBorderColor(true);
                for (int i = 0; i < choicesCollection.Length; i++)
                {
                    // Right edge of column i, used both to centre the label and to place the
                    // separator after it.
                    int right = (i + 1) * columnWidth;
                    int top = 1 + TextMeasure.MeasureBaseline(primaryBuffer);
                    string label = choicesCollection.GetAt(i).ResolveText(this);
                    Palette.DrawText(context, primaryBuffer, label, RenderContext.Align(TextFlags.Center, right - TextMeasure.MeasureAdvance((ICharClassifier)primaryBuffer, label, 0, -1), i * columnWidth), top, i == selected ? renderState.Text : renderState.Overlay, renderState.BackgroundShade, align);
                    // No separator follows the last column.
                    if (i < choicesCollection.Length - 1)
                    {
                        context.DrawVerticalSpan(right, 0, Height, separatorColor);
                    }
                }
                return;
            }
        }
        else
        {
            int top = 2 + ChoiceRowMetrics.MaxRowHeight(choiceRowHeight, choiceRowHeight) - primaryBuffer.Descent;
            for (int i = 0; i < choicesCollection.Length; i++)
            {
                Palette.DrawText(context, primaryBuffer, choicesCollection.GetAt(i).ResolveText(this), RenderContext.Align(align, Width - 6, checkPainter.Width + 5), top + i * choiceRowHeight, i == selected ? renderState.Text : renderState.Overlay, renderState.BackgroundShade, align);
            }
            checkPainter.DrawBox(context, 2, 2, false);
            // With no selection (-1) the box is drawn empty.
            if (selected >= 0)
            {
                checkPainter.DrawIcon(context, (IComparableKey)IconId.Check, 2, 2 + selected * choiceRowHeight);
            }
        }
    }

    protected override void BuildRenderTargets()
    {
        base.BuildRenderTargets();
        // Keeps only the horizontal alignment bits from the style and forces Top.
        align = TextFlags.Top | StyleProperties.TextAlign.Get(this) & (TextFlags.Left | TextFlags.Right);
        for (int i = 0; i < choicesCollection.Length; i++)
        {
            // Resolving with null clears each item's cached text, so the next ResolveText(this)
            // resolves it afresh after style or presenter changes.
            choicesCollection.GetAt(i).ResolveText(null);
        }
    }

    #endregion

    #region Fields

    #region Properties

    private bool vertical;
    private IIndexedList<ChoiceItem> choicesCollection;
    private int choiceRowHeight;

    private ChoiceItem activeChoice;
    /// <summary>
    /// -1 means nothing is selected.
    /// </summary>
    private int choice = -1;
    private CheckboxPainter checkPainter;
    private TextFlags align;

    public int SelectedIndex
    {
        get
        {
            return choice;
        }
        set
        {
            // Clamps to -1..Length-1, so an empty list always yields -1. Unchanged values return
            // early, and changes refresh activeChoice, mark the box dirty and register it.
            int clamped = MathUtil.Clamp(value, -1, choicesCollection.Length - 1);
            if (choice == clamped)
            {
                return;
            }
            choice = clamped;
            activeChoice = choice < 0 ? null : choicesCollection.GetAt(choice);
            MarkDirty();
            Register(true);
        }
    }

    public override StyleSelector Theme => DefaultStyle;

    #endregion

    public ChoiceBox(params string[] labels)
    {
        choicesCollection = new ArrayList<ChoiceItem>(labels.Length);
        for (int i = 0; i < labels.Length; i++)
        {
            choicesCollection.Add(new ChoiceItem { Text = labels[i] });
        }
    }

    #endregion

    public static readonly StyleSelector DefaultStyle = new StyleSelector("Choice");
}

/// <summary>
/// A selectable choice in a choice list.
/// </summary>
internal sealed class ChoiceItem : ITaggedText
{
    #region Fields

    #region Properties

    private IPropertyBag presenter;
    private string resolvedText;
    private string text;

    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            // Normalizes the value, and a change discards the resolved text so that it is resolved
            // again on next use.
            string a = StringUtil.kof(value, "");
            if (StringUtil.SameOrdinal(text, a))
            {
                return;
            }
            text = a;
            resolvedText = null;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the display text of this item from the given presenter.
    /// This value is cached, so repeatedly calling this function is cheap.
    /// </summary>
    /// <param name="source">The presenter from where this value is obtained.</param>
    internal string ResolveText(IPropertyBag source)
    {
        if (!ReferenceEquals(presenter, source))
        {
            presenter = source;
            resolvedText = null;
        }
        if (resolvedText == null && presenter != null)
        {
            resolvedText = presenter.Resolve(text);
        }
        return resolvedText;
    }

    #endregion

    #endregion
}

/// <summary>
/// A button with a checked state, optional icon, caption and secondary text. In toggle mode a click
/// flips the state, and otherwise separate events set and clear it.
/// </summary>
internal sealed class CheckBox : ToggleView, ITaggedText
{
    #region Private

    /// <summary>
    /// In toggle mode this flips the checked state, and otherwise it just registers the widget, as
    /// Activate(0) does.
    /// </summary>
    protected override void RegisterForUpdate()
    {
        Activate(0);
    }

    protected override int ComputeZOrder()
    {
        // Uses the title's vertical position plus the primary font descent, falls back to the hint
        // text with the secondary font, and then to the base behaviour.
        if (layout.Title != null)
        {
            return 2 + layout.TextPosition.Y + primaryBuffer.Descent;
        }
        if (layout.Text != null)
        {
            return 2 + layout.IconPosition.Y + secondaryBuffer.Descent;
        }
        return base.ComputeZOrder();
    }

    protected override Size2 ComputePosition()
    {
        // Pushes the localized caption and the input filter text into the layout before measuring,
        // then grows the base size to the label bounds plus 4 in each direction.
        layout.Title = displayCaption;
        layout.Text = ((GuiComponent)this).InputFilter.IsEmpty ? null : ((GuiComponent)this).InputFilter.ToString();
        return base.ComputePosition().Max(layout.LabelBounds.AddYX(4, 4));
    }

    protected override bool TryHandleInput(ShaderOperand input)
    {
        // Three kinds of Space or Enter events map to Activate(-1), Activate(1) and Activate(0),
        // and the first call that returns true consumes the input.
        if ((input.IsRegisterKind(KeyCode.Space) || input.IsRegisterKind(KeyCode.Enter)) && Activate(-1))
        {
            return true;
        }
        if ((input.IsRegisterAlt(KeyCode.Space) || input.IsRegisterAlt(KeyCode.Enter)) && Activate(1))
        {
            return true;
        }
        if ((input.IsRegister(KeyCode.Space, CodeFlags.None) || input.IsRegister(KeyCode.Enter, CodeFlags.None)) && Activate(0))
        {
            return true;
        }
        return false;
    }

    protected override bool HandleFocusInput(ShaderOperand input)
    {
        if (input.IsSlotKind(SearchDirection.Primary) && Activate(-1))
        {
            return true;
        }
        // Leaving the pointer also maps to Activate(1), which clears a non-toggle button's checked
        // state.
        if ((input.IsSlotAlt(SearchDirection.Primary) || input.Stage == ProcessingStage.PointerLeave) && Activate(1))
        {
            return true;
        }
        if (input.IsSlot(SearchDirection.Primary, CodeFlags.None) && Activate(0))
        {
            return true;
        }
        return false;
    }

    protected override void ReleaseResources()
    {
        layout = null;
        displayCaption = null;
        caption = null;
        base.ReleaseResources();
    }

    protected override void Draw(RenderContext context)
    {
        // The layout area is the widget size minus 4, leaving a 2-pixel margin on each side.
        layout.Height = Width - 4;
        layout.Width = Height - 4;
        int left = 2;
        int top = 2;
        context.Draw(0, 0, Width, Height, 4, 0L, renderState.SurfaceRaised, BorderFlags.All);
        if (IsChecked)
        {
            context.Draw(0, 0, Width - 2, Height - 2, 4, 0L, renderState.Accent, BorderFlags.All);
            context.Draw(0, 0, Width, Height, 4, 0L, PackedColor.Multiply(renderState.ForegroundSubtle, 4629981891913580543L), BorderFlags.All);
            // Shifts the content one pixel right when checked, alongside the offset accent fill.
            left++;
        }
        else
        {
            context.Draw(2, 2, Width - 2, Height - 2, 4, 0L, renderState.Accent, BorderFlags.All);
        }
        // The border uses ForegroundSubtle while animating and Overlay otherwise.
        context.Draw(0, 0, Width, Height, 4, IsAnimating ? renderState.ForegroundSubtle : renderState.Overlay, 0L, BorderFlags.All);
        if (layout.Icon != null)
        {
            Size2 iconAt = layout.ArrowPosition;
            int offset = shadow.Offset;
            Drawable icon = (Drawable)context.Resources.Lookup(layout.Icon, null);
            // The shadow is drawn first at the offset, then the icon on top. Offset 0, as in
            // ShadowSpec.Default, still passes this test.
            if (offset >= 0)
            {
                context.Draw(icon, left + iconAt.X + offset, top + iconAt.Y + offset, TextFlags.Left | TextFlags.Top, shadow.BlurColor);
            }
            context.Draw(icon, left + iconAt.X, top + iconAt.Y, TextFlags.Left | TextFlags.Top, -1L);
        }
        if (layout.Title != null)
        {
            Size2 titleAt = layout.TextPosition;
            DrawTextPrimary(layout.Title, left + titleAt.X, top + titleAt.Y, TextFlags.Left | TextFlags.Top);
        }
        if (layout.Text != null)
        {
            Size2 textAt = layout.IconPosition;
            DrawTextSecondary(layout.Text, left + textAt.X, top + textAt.Y, TextFlags.Left | TextFlags.Top);
        }
    }

    protected override void BuildRenderTargets()
    {
        base.BuildRenderTargets();
        shadow = StyleProperties.Shadow.Get(this);
        // ApplyStyle sets Padding from the style first, and the next lines then override the icon
        // and raise the padding to at least 4.
        layout.ApplyStyle(this);
        layout.Icon = StyleProperties.Icon.Get(this);
        layout.Padding = MathUtil.Max(4, layout.Padding);
        baseSize = global::Margin.Zero;
        UpdateCaption();
    }

    /// <summary>
    /// In toggle mode only 0 acts: it flips the state, registers and returns true. Otherwise -1
    /// sets checked, 1 clears it, and each returns false when the state is already there, while 0
    /// registers without changing the state.
    /// </summary>
    private bool Activate(int index)
    {
        if (isToggle)
        {
            if (index == 0)
            {
                IsChecked = !IsChecked;
                Register(true);
                return true;
            }
            return false;
        }
        if (index < 0)
        {
            if (IsChecked)
            {
                return false;
            }
            IsChecked = true;
            return true;
        }
        if (index > 0)
        {
            if (!IsChecked)
            {
                return false;
            }
            IsChecked = false;
            return true;
        }
        Register(true);
        return true;
    }

    private void UpdateCaption()
    {
        displayCaption = Localize(caption);
    }

    #endregion

    #region Fields

    #region Properties

    private ContentLayout layout;
    private string displayCaption;
    private ShadowSpec shadow;
    private string caption;

    private bool isToggle;

    /// <summary>True for a button that flips its checked state on each click instead of being held down.</summary>
    public bool IsToggle
    {
        get
        {
            return isToggle;
        }
        set
        {
            isToggle = value;
        }
    }

    public string Caption
    {
        get
        {
            return caption;
        }
        // Raises a change and then relocalizes, so displayCaption follows each new caption.
        set
        {
            string a = StringUtil.kof(value, "");
            if (a.Equals(caption))
            {
                return;
            }
            caption = a;
            RaiseChanged(CaseKind.Collapsible);
            UpdateCaption();
        }
    }

    public override StyleSelector Theme => DefaultStyle;

    #endregion

    #region Methods

    /// <summary>
    /// The caption is set before the layout exists, which works because UpdateCaption only
    /// localizes. A given icon is stored as this widget's Any style value.
    /// </summary>
    public CheckBox(string a = null, IComparableKey b = null) : base(false)
    {
        Caption = a;
        shadow = ShadowSpec.Default;
        layout = new ContentLayout();
        layout.IconLeading = true;
        if (b != null)
        {
            StyleProperties.Icon.Set(this, b);
        }
    }

    #endregion

    #endregion

    #region Static Fields

    public static readonly StyleSelector DefaultStyle = new StyleSelector("ClickButton");

    #endregion
}

/// <summary>
/// A collection that counts its own changes.
/// </summary>
internal sealed class TrackedList<T> : MutableSetBase<T>, ConfigBase where T : GuiComponent
{
    #region Fields

    private readonly IMutableList<T> items;
    private int version;

    public override int Count => items.Length;
    public int Version => version;

    #endregion

    #region Constructors

    public TrackedList()
    {
        items = new KeyBuffer<T>(new Equality<T>(Comparers<T>.Default), new Selector<T>(Comparers<T>.Default), 12);
    }

    #endregion

    #region Methods

    public override bool Add(T item)
    {
        if (!items.Add(item))
        {
            return false;
        }
        version++;
        return true;
    }

    public override void Clear()
    {
        if (items.Length == 0)
        {
            return;
        }
        items.Clear();
        version++;
    }
    public override bool Contains(T item)
    {
        return items.Contains(item);
    }
    public override System.Collections.Generic.IEnumerator<T> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    public override bool Remove(T item)
    {
        if (!items.RemoveItem(item))
        {
            return false;
        }
        version++;
        return true;
    }

    public override T[] CopyTo(T[] array, int index = 0)
    {
        return ((ISequence<T>)items).CopyTo(array, index);
    }
    #endregion
}

/// <summary>
/// Immutable record of a node, its index and its position.
/// </summary>
internal sealed class LayoutEntry
{
    #region Fields

    #region Properties

    public readonly int index;
    public readonly IEnumerableSource node;
    public readonly Point position;

    public LayoutEntry(IEnumerableSource node, int index, Point position)
    {
        this.index = index;
        this.node = node;
        this.position = position;
    }

    #endregion

    #endregion
}
