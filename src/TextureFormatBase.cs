/*
 * Moves color samples between the region's mask grid and a planar byte buffer, starting at the
 * buffer's position and leaving it just past the last plane. The base holds the hasAlpha flag,
 * serialized as a single byte, and the equality test on it; each subclass picks which channels it
 * stores. When hasAlpha is set every stored channel takes two planes, high byte then low byte,
 * giving 16 bits; otherwise each channel takes one plane of 8 bits. Each plane holds Width times
 * Height bytes, so a cell's byte in the next plane sits that many bytes further on.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Build.Framework;

internal abstract class TextureFormatBase : HeightmapFormat
{
	protected bool hasAlpha = false;

	public sealed override BufferOptions Kind
	{
		get
		{
			return BufferOptions.Texture;
		}
	}

	public sealed override int ChildCount
	{
		get
		{
			return 1;
		}
	}

	public sealed override ISerializable Decode(int version, BinaryStream2 stream)
	{
		// Only a byte equal to 1 sets the flag; any other value reads as false.
		hasAlpha = (stream.ReadInt8() == 1);

		return this;
	}

	public override bool Equals(ISurface other)
	{
		if (((object)other) == ((object)this)) return true;

		TextureFormatBase texture = ((object)other) as TextureFormatBase;

		if (((object)texture) == null) return false;

		// Here any texture format with the same flag matches; each subclass also requires the
		// other to be of its own class.
		return texture.hasAlpha == hasAlpha;
	}

	public sealed override void Encode(int version, BinaryStream2 stream)
	{
		stream.WriteInt8((hasAlpha) ? (sbyte)1 : (sbyte)0);
	}

	internal TextureFormatBase(ReadContext descriptor, bool value = false) : base(descriptor)
	{
		hasAlpha = value;
	}
}

/// <summary>
/// Stores only the alpha channel, in one or two planes; Render sets red, green and blue to zero.
/// </summary>
internal sealed class TextureAlphaFormat : TextureFormatBase
{
	public static readonly ReadContext TextureAlphaDescriptor = new ComponentFormatOf<TextureAlphaFormat>("HeightmapFormat_Texture_Alpha", 63);

	public override int ChannelCount
	{
		get
		{
			return (hasAlpha) ? 2 : 1;
		}
	}

	/// <summary>
	/// Of the texture formats here, only the three that store an alpha channel override this to
	/// true.
	/// </summary>
	public override bool IsPassthrough
	{
		get
		{
			return true;
		}
	}

	public override void Render(ByteBuffer buffer, HeightmapRegion region, VerticalRange range)
	{
		int o = buffer.Position;
		ColorBuffer img = region.MaskGrid;
		int w = region.Width;
		int h = region.Height;
		long[] idata = img.Samples;
		// ssp is the distance to the low-byte plane, and zero when there is only one plane, so the
		// same final position formula works for both layouts.
		int ssp = (hasAlpha) ? w * h : 0;

		for (int y = 0; y < h; y++)
		{
			int sp = img.Offset(y);

			if (hasAlpha)
			{
				for (int x = 0; x < w; x++)
				{
					// Shifting then masking with 0xFF00 drops sign-extension bits: a byte read as
					// -1 (0xFF) still gives 0xFF00, and with 0x34 in the low plane v becomes
					// 0xFF34.
					int v = (buffer.GetByteAt(o) << 8) & 0xFF00;

					v |= buffer.GetByteAt(o + ssp) & 0xFF;
					o++;

					idata[sp++] = PackedColor.FromChannels(0, 0, 0, v);
				}
			}
			else
			{
				for (int x = 0; x < w; x++)
				{
					// Multiplying by 0x101 widens 8-bit alpha to 16 bits by repeating the byte, so
					// 0xAB becomes 0xABAB and 0xFF becomes 65535.
					idata[sp++] = PackedColor.FromChannels(0, 0, 0, ((buffer.GetByteAt(o) & 0xFF) * 0x101));
					o++;
				}
			}
		}

		// o has advanced by Width times Height, so adding ssp also skips the low-byte plane when
		// there is one: the position ends one or two planes past the start.
		buffer.Position = o + ssp;
	}
	public override bool Equals(ISurface other)
	{
		return base.Equals(other) && (((object)other) is TextureAlphaFormat);
	}
	public override void RenderReversed(HeightmapRegion region, ByteBuffer buffer, VerticalRange range)
	{
		int o = buffer.Position;
		ColorBuffer img = region.MaskGrid;
		int w = region.Width;
		int h = region.Height;
		long[] idata = img.Samples;
		int ssp = (hasAlpha) ? w * h : 0;

		for (int y = 0; y < h; y++)
		{
			int sp = img.Offset(y);

			if (hasAlpha)
			{
				for (int x = 0; x < w; x++)
				{
					// The 16-bit alpha is split into its high byte in the first plane and its low
					// byte in the second.
					int v = PackedColor.GetAlpha16(idata[sp++]);

					buffer.SetByteAt(o, (sbyte)(v >> 8));
					buffer.SetByteAt(o + ssp, (sbyte)(v));
					o++;
				}
			}
			else
			{
				for (int x = 0; x < w; x++)
				{
					buffer.SetByteAt(o, (sbyte)(PackedColor.GetAlpha8(idata[sp++])));
					o++;
				}
			}
		}

		buffer.Position = o + ssp;
	}

	[Constructor]
	public TextureAlphaFormat() : base(TextureAlphaDescriptor, false)
	{
	}
	internal TextureAlphaFormat(bool value) : base(TextureAlphaDescriptor, value)
	{
	}
}

/// <summary>
/// Stores one gray channel, in one or two planes; Render copies that value to red, green and blue
/// with full alpha, and RenderReversed stores the sample's luma.
/// </summary>
internal sealed class TextureGrayscaleFormat : TextureFormatBase
{
	public static readonly ReadContext TextureGrayscaleDescriptor = new ComponentFormatOf<TextureGrayscaleFormat>("HeightmapFormat_Texture_Grayscale", 64);

	public override int ChannelCount
	{
		get
		{
			return (hasAlpha) ? 2 : 1;
		}
	}

	public override void Render(ByteBuffer buffer, HeightmapRegion region, VerticalRange range)
	{
		int o = buffer.Position;
		ColorBuffer img = region.MaskGrid;
		int w = region.Width;
		int h = region.Height;
		long[] idata = img.Samples;
		int ssp = (hasAlpha) ? w * h : 0;

		for (int y = 0; y < h; y++)
		{
			int sp = img.Offset(y);

			if (hasAlpha)
			{
				for (int x = 0; x < w; x++)
				{
					int v = (buffer.GetByteAt(o) << 8) & 0xFF00;

					v |= buffer.GetByteAt(o + ssp) & 0xFF;
					o++;

					// Full alpha is 65535 for 16-bit channels and 255 in the 8-bit branch below.
					idata[sp++] = PackedColor.FromChannels(v, v, v, 65535);
				}
			}
			else
			{
				for (int x = 0; x < w; x++)
				{
					int v = buffer.GetByteAt(o) & 0xFF;

					idata[sp++] = PackedColor.FromBytes(v, v, v, 255);
					o++;
				}
			}
		}

		buffer.Position = o + ssp;
	}
	public override bool Equals(ISurface other)
	{
		return base.Equals(other) && (((object)other) is TextureGrayscaleFormat);
	}
	public override void RenderReversed(HeightmapRegion region, ByteBuffer buffer, VerticalRange range)
	{
		int o = buffer.Position;
		ColorBuffer img = region.MaskGrid;
		int w = region.Width;
		int h = region.Height;
		long[] idata = img.Samples;
		int ssp = (hasAlpha) ? w * h : 0;

		for (int y = 0; y < h; y++)
		{
			int sp = img.Offset(y);

			if (hasAlpha)
			{
				for (int x = 0; x < w; x++)
				{
					// ToLuma gives 16 bits, split across the two planes; the 8-bit branch uses
					// ToLuma8 instead.
					int v = PackedColor.ToLuma(idata[sp++]);

					buffer.SetByteAt(o, (sbyte)(v >> 8));
					buffer.SetByteAt(o + ssp, (sbyte)(v));
					o++;
				}
			}
			else
			{
				for (int x = 0; x < w; x++)
				{
					buffer.SetByteAt(o, (sbyte)(PackedColor.ToLuma8(idata[sp++])));
					o++;
				}
			}
		}

		buffer.Position = o + ssp;
	}

	[Constructor]
	public TextureGrayscaleFormat() : base(TextureGrayscaleDescriptor, false)
	{
	}
	internal TextureGrayscaleFormat(bool value) : base(TextureGrayscaleDescriptor, value)
	{
	}
}

/// <summary>
/// Stores gray and alpha: two planes at 8 bits, or four at 16 bits ordered gray high, gray low,
/// alpha high, alpha low.
/// </summary>
internal sealed class TextureGrayscaleAlphaFormat : TextureFormatBase
{
	public static readonly ReadContext TextureGrayscaleAlphaDescriptor = new ComponentFormatOf<TextureGrayscaleAlphaFormat>("HeightmapFormat_Texture_GrayscaleAlpha", 65);

	public override int ChannelCount
	{
		get
		{
			return (hasAlpha) ? 4 : 2;
		}
	}

	public override bool IsPassthrough
	{
		get
		{
			return true;
		}
	}

	public override void Render(ByteBuffer buffer, HeightmapRegion region, VerticalRange range)
	{
		int o = buffer.Position;
		ColorBuffer img = region.MaskGrid;
		int w = region.Width;
		int h = region.Height;
		long[] idata = img.Samples;
		// Unlike the single-channel formats, ssp is never zero here, because even the 8-bit layout
		// has a second plane for alpha.
		int ssp = w * h;

		for (int y = 0; y < h; y++)
		{
			int sp = img.Offset(y);

			if (hasAlpha)
			{
				for (int x = 0; x < w; x++)
				{
					// index keeps the cell's first-plane offset while o moves on to the next cell,
					// so each further plane is reached by adding ssp again.
					int index = o;
					int v = (buffer.GetByteAt(o++) << 8) & 0xFF00;
					int alpha;

					v |= buffer.GetByteAt(index += ssp) & 0xFF;
					alpha = (buffer.GetByteAt(index += ssp) << 8) & 0xFF00;
					alpha |= (buffer.GetByteAt(index + ssp) & 0xFF);

					idata[sp++] = PackedColor.FromChannels(v, v, v, alpha);
				}
			}
			else
			{
				for (int x = 0; x < w; x++)
				{
					int v = (buffer.GetByteAt(o) & 0xFF);
					int alpha = (buffer.GetByteAt(o + ssp) & 0xFF);

					idata[sp++] = PackedColor.FromBytes(v, v, v, alpha);
					o++;
				}
			}
		}

		// o has passed one plane, so one or three more are skipped, 2 or 4 planes in all; for a 10
		// by 10 region that is 200 or 400 bytes.
		buffer.Position = o + ssp * ((hasAlpha) ? 3 : 1);
	}
	public override bool Equals(ISurface other)
	{
		return base.Equals(other) && (((object)other) is TextureGrayscaleAlphaFormat);
	}
	public override void RenderReversed(HeightmapRegion region, ByteBuffer buffer, VerticalRange range)
	{
		int o = buffer.Position;
		ColorBuffer img = region.MaskGrid;
		int w = region.Width;
		int h = region.Height;
		long[] idata = img.Samples;
		int ssp = w * h;

		for (int y = 0; y < h; y++)
		{
			int sp = img.Offset(y);

			if (hasAlpha)
			{
				for (int x = 0; x < w; x++)
				{
					int index = o;
					// Gray and alpha come from the same sample, so sp advances only after all four
					// bytes are written.
					int v = PackedColor.ToLuma(idata[sp]);

					buffer.SetByteAt(o++, (sbyte)(v >> 8));
					buffer.SetByteAt(index += ssp, (sbyte)(v));
					v = PackedColor.GetAlpha16(idata[sp]);
					buffer.SetByteAt(index += ssp, (sbyte)(v >> 8));
					buffer.SetByteAt(index + ssp, (sbyte)(v));
					sp++;
				}
			}
			else
			{
				for (int x = 0; x < w; x++)
				{
					long a1 = idata[sp++];

					buffer.SetByteAt(o, (sbyte)(PackedColor.ToLuma8(a1)));
					buffer.SetByteAt(o + ssp, (sbyte)(PackedColor.GetAlpha8(a1)));
					o++;
				}
			}
		}

		buffer.Position = o + ssp * ((hasAlpha) ? 3 : 1);
	}

	[Constructor]
	public TextureGrayscaleAlphaFormat() : base(TextureGrayscaleAlphaDescriptor, false)
	{
	}
	internal TextureGrayscaleAlphaFormat(bool value) : base(TextureGrayscaleAlphaDescriptor, value)
	{
	}
}

/// <summary>
/// Stores red, green and blue without alpha: three planes at 8 bits, or six at 16 bits ordered red
/// high, red low, green high, green low, blue high, blue low. Render always sets alpha to full.
/// </summary>
internal sealed class TextureTruecolorFormat : TextureFormatBase
{
	public static readonly ReadContext TextureTruecolorDescriptor = new ComponentFormatOf<TextureTruecolorFormat>("HeightmapFormat_Texture_Truecolor", 66);

	public override int ChannelCount
	{
		get
		{
			return (hasAlpha) ? 6 : 3;
		}
	}

	public override void Render(ByteBuffer buffer, HeightmapRegion region, VerticalRange range)
	{
		int o = buffer.Position;
		ColorBuffer img = region.MaskGrid;
		int w = region.Width;
		int h = region.Height;
		long[] idata = img.Samples;
		int ssp = w * h;

		for (int y = 0; y < h; y++)
		{
			int sp = img.Offset(y);

			if (hasAlpha)
			{
				for (int x = 0; x < w; x++)
				{
					int index = o;
					int r = (buffer.GetByteAt(o++) << 8) & 0xFF00;
					int g, b1;

					r |= buffer.GetByteAt(index += ssp) & 0xFF;
					g = (buffer.GetByteAt(index += ssp) << 8) & 0xFF00;
					g |= buffer.GetByteAt(index += ssp) & 0xFF;
					b1 = (buffer.GetByteAt(index += ssp) << 8) & 0xFF00;
					b1 |= buffer.GetByteAt(index + ssp) & 0xFF;

					// Each of red, green and blue is rebuilt from its high and low plane pair,
					// with alpha fixed at 65535.
					idata[sp++] = PackedColor.FromChannels(r, g, b1, 65535);
				}
			}
			else
			{
				for (int x = 0; x < w; x++)
				{
					int index = o;
					int r = (buffer.GetByteAt(o++)) & 0xFF;
					int g = buffer.GetByteAt(index += ssp) & 0xFF;
					int b = buffer.GetByteAt(index + ssp) & 0xFF;

					idata[sp++] = PackedColor.FromBytes(r, g, b, 255);
				}
			}
		}

		// Skips the remaining 2 or 5 planes, so the position ends 3 or 6 planes past the start.
		buffer.Position = o + ssp * ((hasAlpha) ? 5 : 2);
	}
	public override bool Equals(ISurface other)
	{
		return base.Equals(other) && (((object)other) is TextureTruecolorFormat);
	}
	public override void RenderReversed(HeightmapRegion region, ByteBuffer buffer, VerticalRange range)
	{
		int o = buffer.Position;
		ColorBuffer img = region.MaskGrid;
		int w = region.Width;
		int h = region.Height;
		long[] idata = img.Samples;
		int ssp = w * h;

		for (int y = 0; y < h; y++)
		{
			int sp = img.Offset(y);

			if (hasAlpha)
			{
				for (int x = 0; x < w; x++)
				{
					int index = o;
					int v = PackedColor.GetRed16(idata[sp]);

					buffer.SetByteAt(o++, (sbyte)(v >> 8));
					buffer.SetByteAt(index += ssp, (sbyte)(v));
					v = PackedColor.GetGreen16(idata[sp]);
					buffer.SetByteAt(index += ssp, (sbyte)(v >> 8));
					buffer.SetByteAt(index += ssp, (sbyte)(v));
					v = PackedColor.GetBlue16(idata[sp]);
					buffer.SetByteAt(index += ssp, (sbyte)(v >> 8));
					buffer.SetByteAt(index + ssp, (sbyte)(v));
					sp++;
				}
			}
			else
			{
				for (int x = 0; x < w; x++)
				{
					// index is taken before o advances, so the green and blue planes lie one and
					// two plane sizes after this cell's red byte.
					int index = o;
					long a1 = idata[sp++];

					buffer.SetByteAt(o++, (sbyte)(PackedColor.GetRed8(a1)));
					buffer.SetByteAt(index += ssp, (sbyte)(PackedColor.GetGreen8(a1)));
					buffer.SetByteAt(index + ssp, (sbyte)(PackedColor.GetBlue8(a1)));
				}
			}
		}

		buffer.Position = o + ssp * ((hasAlpha) ? 5 : 2);
	}

	[Constructor]
	public TextureTruecolorFormat() : base(TextureTruecolorDescriptor, false)
	{
	}
	internal TextureTruecolorFormat(bool value) : base(TextureTruecolorDescriptor, value)
	{
	}
}

/// <summary>
/// Stores red, green, blue and alpha in that plane order: four planes at 8 bits, or eight at 16
/// bits with each channel's high plane before its low plane.
/// </summary>
internal sealed class TextureTruecolorAlphaFormat : TextureFormatBase
{
	public static readonly ReadContext TextureTruecolorAlphaDescriptor = new ComponentFormatOf<TextureTruecolorAlphaFormat>("HeightmapFormat_Texture_TruecolorAlpha", 67);

	public override int ChannelCount
	{
		get
		{
			return (hasAlpha) ? 8 : 4;
		}
	}

	public override bool IsPassthrough
	{
		get
		{
			return true;
		}
	}

	public override void Render(ByteBuffer buffer, HeightmapRegion region, VerticalRange range)
	{
		int o = buffer.Position;
		ColorBuffer img = region.MaskGrid;
		int w = region.Width;
		int h = region.Height;
		long[] idata = img.Samples;
		int ssp = w * h;

		for (int y = 0; y < h; y++)
		{
			int sp = img.Offset(y);

			if (hasAlpha)
			{
				for (int x = 0; x < w; x++)
				{
					int index = o;
					int r = (buffer.GetByteAt(o++) << 8) & 0xFF00;
					int g, b1, alpha;

					r |= buffer.GetByteAt(index += ssp) & 0xFF;
					g = (buffer.GetByteAt(index += ssp) << 8) & 0xFF00;
					g |= buffer.GetByteAt(index += ssp) & 0xFF;
					b1 = (buffer.GetByteAt(index += ssp) << 8) & 0xFF00;
					b1 |= buffer.GetByteAt(index += ssp) & 0xFF;
					alpha = (buffer.GetByteAt(index += ssp) << 8) & 0xFF00;
					alpha |= buffer.GetByteAt(index + ssp) & 0xFF;

					// Unlike the truecolor format, alpha comes from the buffer rather than being
					// forced to full.
					idata[sp++] = PackedColor.FromChannels(r, g, b1, alpha);
				}
			}
			else
			{
				for (int x = 0; x < w; x++)
				{
					int index = o;
					int r = buffer.GetByteAt(o++) & 0xFF;
					int g = buffer.GetByteAt(index += ssp) & 0xFF;
					int b = buffer.GetByteAt(index += ssp) & 0xFF;
					int alpha = buffer.GetByteAt(index + ssp) & 0xFF;

					idata[sp++] = PackedColor.FromBytes(r, g, b, alpha);
				}
			}
		}

		// Skips the 3 or 7 planes that o has not passed, ending 4 or 8 planes after the start; a
		// 16 by 16 region at 16 bits consumes 2048 bytes.
		buffer.Position = o + ((hasAlpha) ? ssp * 7 : ssp * 3);
	}
	public override bool Equals(ISurface other)
	{
		return base.Equals(other) && (((object)other) is TextureTruecolorAlphaFormat);
	}
	public override void RenderReversed(HeightmapRegion region, ByteBuffer buffer, VerticalRange range)
	{
		int o = buffer.Position;
		ColorBuffer img = region.MaskGrid;
		int w = region.Width;
		int h = region.Height;
		long[] idata = img.Samples;
		int ssp = w * h;

		for (int y = 0; y < h; y++)
		{
			int sp = img.Offset(y);

			if (hasAlpha)
			{
				for (int x = 0; x < w; x++)
				{
					int index = o;
					int v = PackedColor.GetRed16(idata[sp]);

					buffer.SetByteAt(o++, (sbyte)(v >> 8));
					buffer.SetByteAt(index += ssp, (sbyte)(v));
					v = PackedColor.GetGreen16(idata[sp]);
					buffer.SetByteAt(index += ssp, (sbyte)(v >> 8));
					buffer.SetByteAt(index += ssp, (sbyte)(v));
					v = PackedColor.GetBlue16(idata[sp]);
					buffer.SetByteAt(index += ssp, (sbyte)(v >> 8));
					buffer.SetByteAt(index += ssp, (sbyte)(v));
					// Alpha is written last, into the seventh and eighth planes.
					v = PackedColor.GetAlpha16(idata[sp]);
					buffer.SetByteAt(index += ssp, (sbyte)(v >> 8));
					buffer.SetByteAt(index + ssp, (sbyte)(v));
					sp++;
				}
			}
			else
			{
				for (int x = 0; x < w; x++)
				{
					int index = o;
					long a1 = idata[sp++];

					buffer.SetByteAt(o++, (sbyte)(PackedColor.GetRed8(a1)));
					buffer.SetByteAt(index += ssp, (sbyte)(PackedColor.GetGreen8(a1)));
					buffer.SetByteAt(index += ssp, (sbyte)(PackedColor.GetBlue8(a1)));
					buffer.SetByteAt(index + ssp, (sbyte)(PackedColor.GetAlpha8(a1)));
				}
			}
		}

		buffer.Position = o + ((hasAlpha) ? ssp * 7 : ssp * 3);
	}

	[Constructor]
	public TextureTruecolorAlphaFormat() : base(TextureTruecolorAlphaDescriptor, false)
	{
	}
	internal TextureTruecolorAlphaFormat(bool value) : base(TextureTruecolorAlphaDescriptor, value)
	{
	}
}
