using System;

/// <summary>
/// A loaded bitmap font: the glyph metrics (a <see cref="PixelFont"/>) and the glyph image, as the
/// GUI measures and draws text with it.
/// </summary>
internal sealed class FontHandle : ResourceBase, ICharClassifier
{
    private const string FontPath = "Resources/pixel-font.pxb";

    /// <summary>The package's pixel font. The package bundles one font; every named key loads it.</summary>
    public static readonly IComparableKey Default = new FontKey(FontPath);

    public static readonly IComparableKey DefaultKey = Default;

    public static readonly IComparableKey Small = Default;

    public static readonly IComparableKey Large = Default;

    /// <summary>The font of a field's text.</summary>
    public static readonly IComparableKey TextFont = Default;

    /// <summary>The font of a field's hint text.</summary>
    public static readonly IComparableKey HintFont = Default;

    private PixelFont font;
    private ColorBuffer image;

    internal FontHandle(PixelFont font, ColorBuffer image)
    {
        this.font = font;
        this.image = image;
    }

    public PixelFont Font => font;

    /// <summary>The glyph image the font was read from.</summary>
    public ColorBuffer Image => image;

    public int Ascent => font.Ascent;

    public int Descent => font.Descent;

    public int LineHeight => font.LineHeight;

    /// <summary>The width of one cell when characters are set in a fixed grid: the widest advance.</summary>
    public int CellWidth => font.MaxAdvance;

    /// <summary>The distance from one line's top to the next.</summary>
    public int LineSpacing => font.LineHeight + font.Leading;

    public int SpaceWidth => TextMeasure.CharWidth(font, ' ');

    public GlyphShadow GetGlyph(char character, char fallback = '?') => font.GetGlyph(character, fallback);

    public int GetAdvance(char first, char second) => font.GetAdvance(first, second);

    public int Ascent2 => font.Ascent2;

    public int Descent2 => font.Descent2;

    public int Extent => font.Extent;

    public int LineHeight2 => font.LineHeight2;

    public int Leading => font.Leading;

    public int MaxAdvance => font.MaxAdvance;

    /// <summary>This font where the given characters all take the widest advance among them, without kerning.</summary>
    public IGridCell Without(IMutableList<char> characters)
    {
        return new FontHandle(characters == null ? font : font.CloneWithout(characters), image);
    }

    public override ValueKind Usage => ValueKind.Texture;

    public override long ByteSize => image == null ? 0L : 4L * image.Width4 * image.Height4;

    protected override string DebugName => "Font";

    protected override void ReleaseResources()
    {
        font = null;
        image = null;
        base.ReleaseResources();
    }

    private sealed class FontKey : IComparableKey
    {
        private readonly string path;

        public FontKey(string path)
        {
            this.path = path;
        }

        public IGridCell Create(RenderContext context)
        {
            ColorBuffer pixels = ResourcePackage.Instance.Open(path).Normalize().Resolve();
            return new FontHandle(PixelFont.Load(pixels), pixels);
        }

        public bool Equals(IComparableKey other)
        {
            return other is FontKey key && key.path == path;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IComparableKey);
        }

        public override int GetHashCode()
        {
            return path.GetHashCode();
        }
    }
}
