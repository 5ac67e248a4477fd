/*
 * Builds a bitmap font from one image in which glyphs and metrics are encoded in pixel alpha. Load
 * scans rows of glyph cells, each a seven-pixel header with the bitmap below it, until a row
 * starts with a zero-alpha pixel. It then reads every remaining pixel's alpha as a big-endian byte
 * stream of metrics and kerning records. Glyphs live in a table indexed by character. GetAdvance
 * combines kerning with tracking and caches the result per character pair, and CloneWithout copies
 * the font with chosen characters given a common advance and their kerning removed.
 */
using System;

internal sealed class PixelFont : ICharClassifier
{
    [Factory]
    public static PixelFont Load(ColorBuffer image)
    {
        PixelFont font = new PixelFont();
        Rect imageBounds = Rect.Create(0, 0, image.Width4, image.Height4);
        int start = 0;
        int x;
        int y; int rowHeight;
        rowHeight = y = start;
        x = start;
        while (true)
        {
            // A zero-alpha header, or too little room left for seven header pixels, ends the row.
            // The next row starts rowHeight lower, and a zero-alpha first pixel there ends the
            // glyph section.
            if (x + 6 >= image.Width4 || PixelFontBuilder.GetPixelAlpha(image, x, y) == 0)
            {
                x = 0;
                y += rowHeight;
                rowHeight = 0;
                if (y >= image.Height4 || PixelFontBuilder.GetPixelAlpha(image, x, y) == 0)
                {
                    break;
                }
            }
            // The header pixels hold the width, height, advance, x offset and y offset, then the
            // character's high and low bytes.
            int width = PixelFontBuilder.GetPixelAlpha(image, x, y);
            int height = PixelFontBuilder.GetPixelAlpha(image, x + 1, y);
            int advance = PixelFontBuilder.GetPixelAlpha(image, x + 2, y);
            int offsetX = PixelFontBuilder.GetPixelAlpha(image, x + 3, y);
            int offsetY = PixelFontBuilder.GetPixelAlpha(image, x + 4, y);
            char character = (char)(PixelFontBuilder.GetPixelAlpha(image, x + 5, y) << 8);
            character = (char)(character | (ushort)PixelFontBuilder.GetPixelAlpha(image, x + 6, y));
            Rect glyphBounds = Rect.Create(x, y + 1, width, height);
            // Rejects an empty glyph, a glyph wider than its advance once the offset is added,
            // character 0, a duplicate character, and a bitmap running past the image.
            if (width == 0 || height == 0 || (width + offsetX) > advance || character == 0 || font.glyphs[character] != null || !glyphBounds.Intersect(imageBounds).Equals(glyphBounds))
            {
                throw ConfigMessageFactory.GetInstance().InvalidData("PixelFontInfo.For");
            }
            sbyte[] alpha = new sbyte[width * height];
            // The bitmap starts one row below the header and is stored row by row, with width
            // values per row.
            for (int row = 0; row < height; row++)
            {
                for (int column = 0; column < width; column++)
                {
                    alpha[(row * width) + column] = (sbyte)(PixelFontBuilder.ToAlphaValue(image.GetPixel(x + column, y + row + 1)) / 257);
                }
            }
            font.glyphs[character] = new GlyphShadow(glyphBounds, character, new Size2(offsetX, offsetY), advance, alpha);
            font.maxAdvance = MathUtil.Max(font.maxAdvance, advance);
            // Cells are at least seven pixels wide, so the next header never overlaps this one.
            x += MathUtil.Max(7, width);
            // The header row adds one to the glyph's height, so a 9-pixel glyph makes the row 10
            // pixels tall.
            rowHeight = MathUtil.Max(rowHeight, height + 1);
        }
        // x is 0 after the break, so this skips the zero-alpha pixel that ended the glyph section
        // and the stream starts at the next pixel.
        x++;
        try
        {
            MemoryDataStream stream = new MemoryDataStream(65536);
            try
            {
                stream.Endianness = ByteOrder.BigEndian;
                while (y < image.Height4)
                {
                    while (x < image.Width4)
                    {
                        stream.WriteByte((sbyte)PixelFontBuilder.GetPixelAlpha(image, x++, y));
                    }
                    x = 0;
                    y++;
                }
                stream.SwitchToRead();
                // These fixed header bytes must match exactly, or the font is rejected.
                if (stream.ReadUInt8() != 1 || stream.ReadUInt8() != 1)
                {
                    throw ConfigMessageFactory.GetInstance().InvalidData("PixelFontInfo.For");
                }
                if (stream.ReadUInt8() != 2)
                {
                    throw ConfigMessageFactory.GetInstance().InvalidData("PixelFontInfo.For");
                }
                font.LineHeight = stream.ReadUInt8();
                font.Ascent = stream.ReadUInt8();
                font.Descent = stream.ReadUInt8();
                font.leading = stream.ReadUInt8();
                // Tracking is four bytes read in big-endian order; the metrics before it are
                // single bytes.
                font.tracking = stream.ReadInt32();
                for (bool done = false; !done;)
                {
                    // Tag 3 adds one kerning pair, tag 255 ends the list, and any other tag is
                    // invalid data.
                    int tag = stream.ReadUInt8();
                    switch (tag)
                    {
                        case 3:
                        {
                            char first = (char)stream.ReadUInt16();
                            char second = (char)stream.ReadUInt16();
                            int amount = stream.ReadInt32();
                            font.kerning.Put(PixelFont.PackPair(first, second), amount);
                            break;
                        }

                        case 255:
                        {
                            done = true;
                            break;
                        }

                        default:
                        {
                            throw ConfigMessageFactory.GetInstance().InvalidData("PixelFontInfo.For");
                        }
                    }
                }
            }
            finally
            {
                stream.Dispose();
            }
            // Applied only after the whole stream is read, so each glyph gets the final tracking
            // value.
            font.ApplyTracking();
        }
        catch (ArchiveIoException ex)
        {
            // Stream read failures are reported and give a null font instead of an exception.
            TinmanException.ReportImpossible("PixelFontInfo.For", ex);
            return null;
        }
        return font;
    }

    public GlyphShadow GetGlyph(char character, char fallback = '?')
    {
        // An invisible character with no glyph returns null rather than the fallback. Any other
        // missing character falls back, and the fallback glyph may itself be null.
        if (glyphs[character] != null || CharCategories.IsInvisible(character))
        {
            return glyphs[character];
        }
        return glyphs[fallback];
    }

    public int GetAdvance(char first, char second)
    {
        int slot;
        // A hit returns the cached advance. A miss returns a negative number r whose slot is -1 -
        // r, e.g. -5 means slot 4.
        if ((slot = advanceCache.Fetch(PixelFont.PackPair(first, second))) >= 0)
        {
            return advanceValues[slot];
        }
        slot = (-1) - slot;
        int advance = kerning.GetOrDefault(PixelFont.PackPair(first, second), 0);
        if (tracking < 0)
        {
            advance -= (-1) - tracking;
        }
        else
        {
            GlyphShadow left = glyphs[first];
            GlyphShadow right = glyphs[second];
            if (left != null && right != null)
            {
                advance += left.GetKerning(right, tracking);
            }
        }
        return advanceValues[slot] = advance;
    }

    public int Ascent2
    {
        get
        {
            return Ascent;
        }
    }

    public int Descent2
    {
        get
        {
            return Descent;
        }
    }

    public int Extent
    {
        get
        {
            // For example, a line height of 12 and an ascent of 9 give 3.
            return LineHeight - Ascent;
        }
    }

    public int LineHeight2
    {
        get
        {
            return LineHeight;
        }
    }

    public int Leading
    {
        get
        {
            return leading;
        }
    }

    public int MaxAdvance
    {
        get
        {
            return maxAdvance;
        }
    }

    internal PixelFont()
    {
        // One slot per possible char value, so lookups index directly by character.
        glyphs = new GlyphShadow[65536];
        kerning = new ConfigHashMap<int, int>(ArrayUtil.IntHash, ArrayUtil.IntEquals, 12);
        advanceCache = new LongKeyLruCache(1024, -1L);
        // Sized from the cache's capacity, so every slot the cache hands out has a value entry.
        advanceValues = new int[advanceCache.Capacity3];
    }

    [HotPath]
    private static int PackPair(char first, char second)
    {
        // Puts the first character in the high 16 bits and the second in the low 16 bits, e.g.
        // 'A','V' packs to 0x00410056.
        return (((first & 65535) << 16) | (second & 65535));
    }

    private void ApplyTracking()
    {
        foreach (GlyphShadow glyph in glyphs)
        {
            if (glyph != null)
            {
                glyph.ApplyTracking(tracking);
            }
        }
    }

    internal PixelFont CloneWithout(IMutableList<char> excluded)
    {
        // The clone starts with its own empty advance cache.
        PixelFont font = new PixelFont();
        font.Ascent = Ascent;
        font.Descent = Descent;
        font.LineHeight = LineHeight;
        font.tracking = tracking;
        font.leading = leading;
        font.maxAdvance = maxAdvance;
        // Every excluded glyph takes the widest advance among them, so they all occupy the same
        // width.
        int widest = 0;
        foreach (GlyphShadow glyph in glyphs)
        {
            if (glyph != null && excluded.Contains(glyph.Character))
            {
                widest = MathUtil.Max(widest, glyph.Advance);
            }
        }
        for (int index = 0; index < glyphs.Length; index++)
        {
            GlyphShadow glyph = glyphs[index];
            if (glyph != null && excluded.Contains(glyph.Character))
            {
                glyph = glyph.WithAdvance(widest);
            }
            font.glyphs[index] = glyph;
        }
        foreach (MapEntry<int, int> pair in kerning)
        {
            // Tests both halves of the packed key: the low 16 bits are the second character and
            // the high 16 bits the first.
            if (!excluded.Contains((char)pair.Key) && !excluded.Contains((char)(pair.Key >> 16)))
            {
                font.kerning.Put(pair.Key, pair.Value);
            }
        }
        return font;
    }

    internal int Ascent;
    internal int Descent;
    private readonly GlyphShadow[] glyphs;
    internal int LineHeight;
    private readonly ConfigHashMap<int, int> kerning;
    private readonly LongKeyLruCache advanceCache;
    private readonly int[] advanceValues;
    /// <summary>
    /// Read from the stream; negative and non-negative values take different paths in GetAdvance.
    /// </summary>
    private int tracking;
    private int leading;
    private int maxAdvance;
}
