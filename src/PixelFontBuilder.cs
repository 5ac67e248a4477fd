/// <summary>
/// Collects glyph bitmaps and packs them into one texture that also carries the font's metrics.
/// TryAddGlyph converts a source image to an opaque gray bitmap, trims it and adds a header row of
/// seven gray pixels that describe the glyph. Glyphs for the padding character or padding charset
/// also update fixedHeight, paddingTop and maxWidth. Build sorts the stored glyphs, sizes the
/// atlas, copies them row by row and appends metrics and kernings as gray pixels, so glyphs must be
/// added before Build.
/// </summary>
internal sealed class PixelFontBuilder
{
	private char paddingChar = '\0' ;
	private readonly IArrayList<char> paddingCharset = new OrderedTreeSet<char>(ArrayUtil.CharComparer, 12);
	private int fixedHeight ;
	private int paddingTop ;
	private int maxWidth ;
	private CharClassFlags defaultAdvance = CharClassFlags.All;
	private Point normalRange = Point.Maximum;
	private readonly IArrayList<char> normalCharset = new OrderedTreeSet<char>(ArrayUtil.CharComparer, 12);
	private readonly IDictionaryBase<char, GlyphEntry> chars = new ConfigHashMap<char, GlyphEntry>(ArrayUtil.CharEqualityComparer, ArrayUtil.CharHasher, 12);
	/// <summary>
	/// Kerning pairs are ordered by CompareKerning, first character and then second.
	/// </summary>
	private readonly IPairDeque<Pair<char, char>, sbyte> kernings = new RankedTreeMap<Pair<char, char>, sbyte>(new Comparison2<Pair<char, char>>(CompareKerning), 12);
	private bool alignTexture = true;
	private int strideMultiple = 1;
	private bool distanceMode = true;
	private int paddingHeight ;
	/// <summary>
	/// A later glyph for paddingChar overwrites this value in TryAddGlyph.
	/// </summary>
	public int Ascent { set { fixedHeight = value; } }

	public PixelFontBuilder()
	{
		((IMutableList<char>) paddingCharset).AddRange(StringUtil.ToChars("", 0, -1), 0, -1);
	}

	[Factory]
	public ColorBuffer Build()
	{
		try
		{
			using (var stream = new MemoryDataStream(64 << 10))
			{
				var glyphs = chars.SecondValues.ToArray();
				// Uses GlyphEntry.CompareTo, so taller bitmaps are packed first.
				DefaultComparers<GlyphEntry>.Sort(glyphs, 0, -1);
				long   imageArea    = 0;
				int    charsHeight  = 0;
				int    charsBaseline = 0;
				foreach (var glyph in glyphs)
				{
					imageArea    += glyph.Bitmap.Width4 * glyph.Bitmap.Height4;
					charsHeight   = MathUtil.Max(charsHeight,  glyph.Order);
					// Height4 - 1 drops the header row, so charsBaseline is the lowest glyph
					// bottom including its Y offset. charsHeight is the largest Order, which
					// TryAddGlyph sets to the trimmed width.
					charsBaseline = MathUtil.Max(charsBaseline, glyph.Bitmap.Height4 - 1 + glyph.Spacing.Y);
				}
				// A zero result, whether unset or clamped, falls back to charsBaseline. paddingTop
				// falls back to effectiveHeight in the same way.
				var effectiveHeight = MathUtil.Clamp(fixedHeight, 0, charsBaseline);
				if (effectiveHeight == 0)
					effectiveHeight = charsBaseline;

				var effectivePaddingTop = MathUtil.Clamp(paddingTop, 0, charsBaseline);
				if (effectivePaddingTop == 0)
					effectivePaddingTop = effectiveHeight;

				var effectivePadding = MathUtil.Clamp(paddingHeight, 0, charsHeight);
				if (effectivePadding == 0)
					effectivePadding = maxWidth == 0 ? MathUtil.Max(charsBaseline - effectiveHeight, effectiveHeight / 2) : maxWidth * 2 / 3;

				stream.Endianness = ByteOrder.BigEndian;
				stream.WriteByte(1);
				stream.WriteByte(1);
				stream.WriteByte(2);
				// The four metrics are cast to sbyte, so values above 127 wrap.
				stream.WriteByte((sbyte) charsBaseline);
				stream.WriteByte((sbyte) effectiveHeight);
				stream.WriteByte((sbyte) effectivePaddingTop);
				stream.WriteByte((sbyte) effectivePadding);
				stream.WriteInt32(strideMultiple);
				foreach (var kerning in kernings)
				{
					// Each kerning record is tag 3, two 16-bit characters and a 32-bit value. The
					// byte -1 after the loop ends the list.
					stream.WriteByte(3);
					stream.WriteInt16((short) kerning.Key.First);
					stream.WriteInt16((short) kerning.Key.Second);
					stream.WriteInt32(kerning.Value);
				}
				stream.WriteByte(-1);
				stream.SwitchToRead();
				// The starting width is the square root of the total glyph area.
				var px = (int)MathUtil.Sqrt((float) imageArea);

				int prevRowx = 0;
				int pen      = 0;
				int rows     = 0;
				int rowHeight = 0;
				for (var i = 0; i < glyphs.Length; i++)
				{
					ColorBuffer glyphImage = glyphs[i].Bitmap;
					// The check comes before the add, so a row may overshoot px by one glyph. For
					// example, px 10 with widths 6, 6, 6 gives rows of 12 and 6, and prevRowx
					// becomes the atlas width of 12. Power-of-two alignment then turns 12 into 16.
					if (pen > px)
					{
						pen = 0;
					}
					pen += glyphImage.Width4;
					prevRowx = MathUtil.Max(prevRowx, pen);
				}
				px = prevRowx;
				if (alignTexture)
				{
					px = (int)MathUtil.NextPowerOfTwo(px);
				}

				pen = 0;
				rows = 0;
				rowHeight = 0;
				for (var i = 0; i < glyphs.Length; i++)
				{
					ColorBuffer glyphImage = glyphs[i].Bitmap;
					// The row breaks before a glyph that would overflow. No glyph is wider than
					// px, because px is at least the widest row.
					if (pen + glyphImage.Width4 > px)
					{
						rows += rowHeight;
						rowHeight = pen = 0;
					}
					pen += glyphImage.Width4;
					rowHeight = MathUtil.Max(rowHeight, glyphImage.Height4);
				}
				// The trailer rows hold one blank pixel, which ends the glyph table, before the trailer bytes.
				var py = rows + rowHeight + (int)((stream.Length + px) / px);
				// Before rounding, py adds floor(L / px) + 1 rows for L stream bytes plus the
				// blank pixel. For example, 20 bytes at width 16 need 36 / 16 = 2 rows.
				if (alignTexture)
				{
					py = (int)MathUtil.NextPowerOfTwo(py);
				}

				var texture = ColorBuffer.Create(px, py);
				texture.FillValue(-1L, 0, 0, -1, -1, 1);

				pen = 0;
				rows = 0;
				rowHeight = 0;
				// This pass must break rows exactly like the sizing pass, or glyphs would land
				// outside the computed height.
				for (var i = 0; i < glyphs.Length; i++)
				{
					ColorBuffer glyphImage = glyphs[i].Bitmap;
					if (pen + glyphImage.Width4 > px)
					{
						rows += rowHeight;
						rowHeight = pen = 0;
					}
					glyphImage.CopyTo(texture, pen, rows, -1, -1, 0, 0, 1, 1, ErrorCode.None);
					pen += glyphImage.Width4;
					rowHeight = MathUtil.Max(rowHeight, glyphImage.Height4);
				}

				// Moves below the last glyph row so the trailer starts under the glyphs.
				if (pen > 0)
				{
					rows += rowHeight;
					pen = 0;
				}

				pen++;
				int v;
				// Each byte read back is written as a gray pixel, wrapping to the next row at
				// width px. The loop stops at the first negative value from ReadByte.
				while ((v = stream.ReadByte()) >= 0)
				{
					SetPixelGray(texture, pen, rows, v);
					if ((pen += 1) >= px)
					{
						pen = 0;
						rows++;
					}
				}

				return texture;
			}
		}
		catch (ArchiveIoException e)
		{
			// Build returns null after reporting the exception.
			TinmanException.ReportImpossible("PixelFontBuilder.Build", e);
			return null;
		}
	}

	public bool TryAddGlyph(char ch, ColorBuffer tex)
	{
		if (IsExcluded(ch))
			return false;

		Rect bounds;
		var newGlyph = ColorBuffer.Create(tex.Width4, tex.Height4);
		ColorBuffer trimmed;
		ColorBuffer glyphTex;
		Size2 glyphPos;
		GlyphEntry glyphInfo;

		for (var cy = 0; cy < newGlyph.Height4; ++cy)
		for (var cx = 0; cx < newGlyph.Width4 ; ++cx)
		{
			// Every pixel becomes an opaque gray with all three channels set to ToAlphaValue.
			var pc = ToAlphaValue(tex.GetPixel(cx, cy));
			newGlyph.SetPixel(cx, cy, PackedColor.FromChannels(pc, pc, pc, 65535));
		}

		// A null result from TrimBorders rejects the glyph. So does a trimmed size outside
		// normalRange.
		if ((trimmed = newGlyph.TrimBorders(out bounds, -1L)) == null)
			return false;
		if (!normalRange.Contains(bounds.Size))
			return false;

		// The bitmap is at least 7 wide so the header fits, with one extra top row for the header.
		// The trimmed image is copied at y = 1.
		glyphTex = ColorBuffer.Create(MathUtil.Max(7, trimmed.Width4), trimmed.Height4 + 1);
		glyphTex.FillValue(-1L, 0, 0, -1, -1, 1);
		trimmed.CopyTo(glyphTex, 0, 1, -1, -1, 0, 0, 1, 1, ErrorCode.None);

		glyphPos = new Size2(distanceMode ? 0 : bounds.Left, bounds.Top);
		// Header pixels hold width, height, advance, X and Y offset, and the character's high and
		// low bytes. Advance is the trimmed width in distanceMode, otherwise the source width.
		SetPixelGray(glyphTex, 0, 0, trimmed.Width4);
		SetPixelGray(glyphTex, 1, 0, trimmed.Height4);
		SetPixelGray(glyphTex, 2, 0, distanceMode ? trimmed.Width4 : newGlyph.Width4);
		SetPixelGray(glyphTex, 3, 0, glyphPos.X);
		SetPixelGray(glyphTex, 4, 0, glyphPos.Y);
		SetPixelGray(glyphTex, 5, 0, ch >> 8);
		SetPixelGray(glyphTex, 6, 0, ch & 255);
		newGlyph.MarkDirty();

		// Order is the trimmed width, which Build uses as the second sort key and as charsHeight.
		glyphInfo = new GlyphEntry(ch, glyphTex, glyphPos, trimmed.Width4); 
		chars.SetValue(ch, glyphInfo);
		
		if (ch == paddingChar)
			fixedHeight = glyphInfo.Bitmap.Height4 - 1 + glyphInfo.Spacing.Y;

		if (paddingCharset.Contains(ch))
		{
			// Both maxima include the header-free height and the padded width, which is at least
			// 7.
			paddingTop = MathUtil.Max(paddingTop, glyphInfo.Bitmap.Height4 - 1);
			maxWidth = MathUtil.Max(maxWidth, glyphInfo.Bitmap.Width4);
		}
		return true;
	}
	
	public void AddGlyphs(ICharStream font)
	{
		foreach (char ch in font.Characters)
		{
			// Excluded characters are skipped before rendering, and a null render adds nothing.
			if (!IsExcluded(ch))
			{
				ColorBuffer glyph;
				if ((glyph = font.RenderGlyph(ch)) != null)
					TryAddGlyph(ch, glyph);
			}
		}
	}
	
	[HotPath]
	public bool IsExcluded(char ch)
	{
		// Characters in normalCharset are excluded, as are characters whose category flags share
		// nothing with defaultAdvance.
		if (normalCharset.Contains(ch))
			return true;
		if ((CharCategories.GetFlags(ch) & defaultAdvance) == 0)
			return true;
		return false;
	}

	internal static int ToAlphaValue(long color)
	{
		// Blends luma toward 65535 by alpha, so transparent pixels become 65535. For example, luma
		// 0 at alpha 32768 gives 65535 - 32768 = 32767.
		return (int)(65535L - (65535L - PackedColor.ToLuma(color)) * PackedColor.GetAlpha16(color) / 65535L);
	}

	[HotPath]
	internal static int GetPixelAlpha(ColorBuffer image, int x, int y)
	{
		long color = image.GetPixel(x, y);
		// For v from 0 to 255, this returns the value SetPixelGray stored, because SetPixelGray
		// writes 255 - v to each channel.
		return 255 - MathUtil.Max(PackedColor.GetRed8(color), PackedColor.GetGreen8(color), PackedColor.GetBlue8(color));
	}

	internal static void SetPixelGray(ColorBuffer image, int x, int y, int v)
	{
		image.SetPixel(x, y, PackedColor.FromBytes(255 - v, 255 - v, 255 - v, 255));
	}

	private static int CompareKerning(Pair<char, char> a, Pair<char, char> b)
	{
		int result;
		if ((result = ArrayUtil.Compare(a.First, b.First)) != 0)
			return result;
		if ((result = ArrayUtil.Compare(a.Second, b.Second)) != 0)
			return result;
		return 0;
	}
}
