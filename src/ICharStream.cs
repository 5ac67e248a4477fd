using System.Collections.Generic;

/// <summary>A source font: its characters and the image of each glyph.</summary>
internal interface ICharStream
{
    IEnumerable<char> Characters { get; }

    /// <summary>The glyph of <paramref name="ch"/> drawn into an image, or null when the font has none.</summary>
    ColorBuffer RenderGlyph(char ch);
}
