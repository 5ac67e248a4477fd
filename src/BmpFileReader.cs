/// <summary>
/// Decodes an uncompressed BMP image from a byte stream into pixel rows. The constructor parses the
/// file and info headers once. It picks one of seven pixel layouts from the bit count and channel
/// masks, and stores the pixel data offset, padded row stride and row direction in readonly fields.
/// Each ReadRows call seeks straight to the requested row using those fields, turns every pixel
/// into a packed color through PackedColor, converts the channels, and writes them into the output
/// chunk. ReleaseResources disposes the stream the constructor kept, which may be a buffered
/// wrapper around the caller's stream.
/// </summary>
internal sealed class BmpFileReader : ChannelNode
{
	/// <summary>
	/// True when the stored height was positive, meaning the first stored row is the bottom image
	/// row.
	/// </summary>
	private readonly bool bottomUp;

	/// <summary>
	/// Decoding case picked in the constructor; -1 means no mask set matched, and ReadRows then
	/// reports an error.
	/// </summary>
	private readonly int layout;

	/// <summary>
	/// Byte position of the first pixel row, taken from the file header.
	/// </summary>
	private readonly long dataOffset;

	[Borrowed]
	private BinaryStream stream;

	/// <summary>
	/// Bytes per stored row, rounded up to a multiple of four.
	/// </summary>
	private readonly int stride;

	protected override void ReleaseResources()
	{
		if (stream != null)
		{
			stream.Dispose();
			stream = null;
		}
		base.ReleaseResources();
	}

	protected override void ReadRows(int row, AudioChunk output)
	{
		// Map the top-down row to its stored position: with 10 rows, row 0 reads stored row 9.
		if (bottomUp)
		{
			row = RowCount - 1 - row;
		}
		// Seek on every call so rows can be read in any order; this is why the constructor insists
		// on a seekable stream.
		stream.Position = dataOffset + row * stride;
		for (int i = 0; i < ScanlineLength; i++)
		{
			long color;
			switch (layout)
			{
			case 0:
				color = PackedColor.FromBgr565(stream.ReadInt16(), true);
				break;
			case 1:
				color = PackedColor.FromArgb8888(stream.ReadInt32(), true);
				break;
			case 2:
			{
				int gray = stream.ReadByte();
				color = PackedColor.FromBytes(gray, gray, gray, 255);
				break;
			}
			case 3:
				color = PackedColor.FromRgb565Opaque(stream.ReadInt16(), true);
				break;
			case 4:
			{
				int first = stream.ReadByte();
				int second = stream.ReadByte();
				int third = stream.ReadByte();
				// Stored byte order is the reverse of FromBytes' argument order, so the third byte
				// is passed first.
				color = PackedColor.FromBytes(third, second, first, 255);
				break;
			}
			case 5:
				// Layouts 5 and 6 reuse the layout 0 and 1 decoders and OR a fixed constant into
				// the packed color; they are chosen when the alpha mask does not match.
				color = PackedColor.FromBgr565(stream.ReadInt16(), true) | -281474976710656L;
				break;
			case 6:
				color = PackedColor.FromArgb8888(stream.ReadInt32(), true) | -281474976710656L;
				break;
			// Layout -1 lands here: the error is reported and the rest of the row is left
			// unwritten.
			default:
				TinmanException.Report("Image_File_Reader_Bmp.DoReadScanline", null);
				return;
			}
			int red = ConvertColor((double)PackedColor.GetRed8(color));
			int green = ConvertColor((double)PackedColor.GetGreen8(color));
			int blue = ConvertColor((double)PackedColor.GetBlue8(color));
			int alpha = ConvertAlpha((double)PackedColor.GetAlpha8(color));
			// A negative conversion result for any channel marks the pixel empty instead of
			// storing it.
			if (red < 0 || green < 0 || blue < 0 || alpha < 0)
			{
				output.Clear(i);
			}
			else
			{
				output.SetPixel(i, red, green, blue, alpha);
			}
		}
	}

	/// <summary>
	/// Nothing to skip, since ReadRows seeks directly to whatever row it is given.
	/// </summary>
	protected override void DiscardRows(int row)
	{
	}

	internal BmpFileReader(Axes axes, [Borrowed] BinaryStream source)
		: base(axes)
	{
		try
		{
			SourceFormat = ImageDefaults.Bmp;
			SourceName = source.Name;
			Diagnostics.Enter("BMP", (ExpressionNode)null);
			// Non-seekable sources are rewrapped with a 64 KiB buffer because ReadRows seeks on
			// every row.
			if (source.IsSeekable)
			{
				stream = source;
			}
			else
			{
				stream = ((BufferedByteStream)((ReadAheadStream2)source).ToByteStream(true)).WithBuffer(65536, true);
			}
			stream.Order = ByteOrder.LittleEndian;
			// Reject input whose first two bytes are not the expected signature.
			if (stream.ReadUInt16() != 19778)
			{
				throw ErrorFactory.InvalidFormat("Image_File_Reader_Bmp.Image_File_Reader_Bmp", "BMP", (ErrorContext)stream, null);
			}
			// Skips the file size and reserved fields to reach the pixel data offset.
			stream.Skip(8L);
			dataOffset = stream.ReadUInt32();
			int headerSize = stream.ReadInt32();
			int width;
			if ((width = stream.ReadInt32()) < 0)
			{
				throw ErrorFactory.InvalidFormat("Image_File_Reader_Bmp.Image_File_Reader_Bmp", "BMP", (ErrorContext)stream, null);
			}
			int height;
			if ((height = stream.ReadInt32()) == 0)
			{
				throw ErrorFactory.InvalidFormat("Image_File_Reader_Bmp.Image_File_Reader_Bmp", "BMP", (ErrorContext)stream, null);
			}
			// A negative height means rows are stored top-down; a positive one means bottom-up.
			if (height < 0)
			{
				height = -height;
			}
			else
			{
				bottomUp = true;
			}
			// The plane count must be exactly 1.
			if (stream.ReadInt16() != 1)
			{
				throw ErrorFactory.InvalidFormat("Image_File_Reader_Bmp.Image_File_Reader_Bmp", "BMP", (ErrorContext)stream, null);
			}
			short bitCount = stream.ReadInt16();
			int bytesPerPixel;
			switch (bitCount)
			{
			case 8:
				bytesPerPixel = 1;
				break;
			case 16:
				bytesPerPixel = 2;
				break;
			case 24:
				bytesPerPixel = 3;
				break;
			case 32:
				bytesPerPixel = 4;
				break;
			default:
				bytesPerPixel = 0;
				// Unsupported bit counts only warn; with bytesPerPixel 0 none of the 8-, 24- or
				// 32-bit layout cases below can match.
				Diagnostics.Warn(ChannelNode.UnsupportedFeature(TextBuilder.CreateParser("biBitCount = #").Arg1((long)bitCount, NumberStyle.Decimal)));
				break;
			}
			// Only uncompressed and bitfield data are handled; other compression values warn and
			// are read as if uncompressed.
			int compression = stream.ReadInt32();
			bool hasBitfields;
			switch (compression)
			{
			case 0:
				hasBitfields = false;
				break;
			case 3:
				hasBitfields = true;
				break;
			default:
				Diagnostics.Warn(ChannelNode.UnsupportedFeature(TextBuilder.CreateParser("biCompression = #").Arg1((long)compression, NumberStyle.Decimal)));
				hasBitfields = false;
				break;
			}
			// Skips the image size, resolution and palette count fields, which are not used.
			stream.Skip(20L);
			int redMask;
			int greenMask;
			int blueMask;
			int alphaMask;
			if (hasBitfields)
			{
				redMask = stream.ReadInt32();
				greenMask = stream.ReadInt32();
				blueMask = stream.ReadInt32();
				// An alpha mask is read only when the header is long enough to hold one.
				alphaMask = headerSize >= 56 ? stream.ReadInt32() : 0;
			}
			else
			{
				// Without bitfields, use the same masks the first branch below tests, so 8-, 24-
				// and 32-bit images get a layout from bytesPerPixel alone.
				blueMask = 255;
				greenMask = 65280;
				redMask = 16711680;
				alphaMask = 0;
			}
			int pixelLayout = -1;
			if (redMask == 16711680 && greenMask == 65280 && blueMask == 255)
			{
				if (bytesPerPixel == 4)
				{
					if (alphaMask == -16777216)
					{
						pixelLayout = 1;
					}
					else if (alphaMask == 0)
					{
						pixelLayout = 6;
					}
				}
				else if (bytesPerPixel == 3 && alphaMask == 0)
				{
					pixelLayout = 4;
				}
				else if (bytesPerPixel == 1)
				{
					pixelLayout = 2;
				}
			}
			else if (redMask == 31744 && greenMask == 992 && blueMask == 31)
			{
				// With this mask set, one specific alpha mask selects layout 0 with real alpha;
				// any other alpha mask gives layout 5.
				pixelLayout = ((alphaMask != 32768) ? 5 : 0);
			}
			else if (alphaMask == 0 && redMask == 63488 && greenMask == 2016 && blueMask == 31)
			{
				pixelLayout = 3;
			}
			if (pixelLayout < 0)
			{
				Diagnostics.Warn(ChannelNode.UnsupportedFeature(TextBuilder.CreateWriter("biBitfields = A:# R:# G:# B:#").Arg4((long)alphaMask, NumberStyle.Hex).Arg3((long)redMask, NumberStyle.Hex).Arg2((long)greenMask, NumberStyle.Hex).Arg1((long)blueMask, NumberStyle.Hex)));
			}
			layout = pixelLayout;
			stream.Position = dataOffset;
			SetGamma(-2.2);
			SetColorMapping(ColorMapping.Bitmap, false);
			// Only layouts 0 and 1 carry real alpha, so only they advertise an alpha channel.
			RenderFlags2 flags = (pixelLayout == 0 || pixelLayout == 1) ? (RenderFlags2.Rgb | RenderFlags2.Alpha) : RenderFlags2.Rgb;
			SetSize(width, height, flags);
			// Example: 24-bit with width 5 is 15 bytes, and (15 + 3) / 4 * 4 gives a stride of 16.
			stride = (bytesPerPixel * width + 3) / 4 * 4;
		}
		catch (System.Exception)
		{
			// The caller never receives the object, so anything acquired so far is released here
			// before rethrowing.
			Dispose();
			throw;
		}
	}
}
