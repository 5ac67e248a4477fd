/// <summary>The glyphs and metrics of a bitmap font, as text measuring reads them.</summary>
internal interface ICharClassifier
{
    /// <summary>The glyph of <paramref name="character"/>, or of <paramref name="fallback"/> when the font has none.</summary>
    GlyphShadow GetGlyph(char character, char fallback = '?');

    /// <summary>The pen advance after <paramref name="first"/> when <paramref name="second"/> follows (kerning included).</summary>
    int GetAdvance(char first, char second);

    int Ascent2 { get; }

    int Descent2 { get; }

    /// <summary>The line height below the ascent.</summary>
    int Extent { get; }

    int LineHeight2 { get; }

    int Leading { get; }

    int MaxAdvance { get; }
}
