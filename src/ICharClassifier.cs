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

    /// <summary>The height of a run of text: the line height.</summary>
    int RunWidth => LineHeight2;

    /// <summary>Where a run's baseline sits below its top: the ascent.</summary>
    int RunOffset => Ascent2;

    /// <summary>How far a run's descenders reach below the baseline.</summary>
    int RunStep => Descent2;
}
