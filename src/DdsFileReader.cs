/// <summary>
/// Loads one surface from a DDS stream. The constructor parses the header and, when needed, the
/// extended header, then maps the pixel format description to a PixelFormat and an sRGB flag. When
/// buffering is needed, it reads every level of the requested cube face, or of the single surface,
/// into a SampleLevel chain. ReadRows decodes the top level into a ColorBuffer on first use and
/// copies out one row per call. Unknown formats and features only log warnings, and then no pixel
/// data is loaded.
/// </summary>
internal sealed class DdsFileReader : ChannelNode
{
	/// <summary>
	/// Top-level pixels decoded by the first ReadRows call and reused for every later row.
	/// </summary>
	private ColorBuffer decoded;

	[Borrowed]
	private BinaryStream stream;

	/// <summary>
	/// Head of the level chain filled by the constructor; it stays null when no format was found or
	/// no buffer was needed.
	/// </summary>
	[Borrowed]
	internal SampleLevel image;

	protected override void ReleaseResources()
	{
		if (stream != null)
		{
			stream.Dispose();
			stream = null;
		}
		if (image != null)
		{
			image.Dispose();
			image = null;
		}
		decoded = null;
		base.ReleaseResources();
	}

	protected override void ReadRows(int row, AudioChunk output)
	{
		if (decoded == null)
		{
			// Deferred to the first row request, so constructing the reader decodes no pixels.
			decoded = ColorBuffer.Create(image.Width, image.Height);
			image.WriteRegion(decoded, 0, 0);
		}
		decoded.ReplaceItem(row, output);
		EmitRow(output);
	}

	/// <summary>
	/// ReadRows indexes the decoded buffer by row, so skipping needs no work.
	/// </summary>
	protected override void DiscardRows(int row)
	{
	}

	internal DdsFileReader(Axes axes, Orientation face, [Borrowed] BinaryStream source)
		: base(axes)
	{
		try
		{
			SourceFormat = ImageDefaults.Dds;
			SourceName = source.Name;
			Diagnostics.Enter("DDS", (ExpressionNode)null);
			stream = source;
			stream.Order = ByteOrder.LittleEndian;
			// Check the four-byte signature and then the fixed header size.
			if (stream.ReadInt32() != 542327876)
			{
				throw ErrorFactory.InvalidFormat("Image_File_Reader_Dds.Image_File_Reader_Dds", "DDS", (ErrorContext)stream, null);
			}
			if (stream.ReadInt32() != 124)
			{
				throw ErrorFactory.InvalidFormat("Image_File_Reader_Dds.Image_File_Reader_Dds", "DDS", (ErrorContext)stream, null);
			}
			// Flag clear means one level; 0 means the level count is read from the header below.
			int levelCount = ((stream.ReadInt32() & 0x20000) == 0) ? 1 : 0;
			int height;
			if ((height = stream.ReadInt32()) <= 0)
			{
				throw ErrorFactory.InvalidFormat("Image_File_Reader_Dds.Image_File_Reader_Dds", "DDS", (ErrorContext)stream, null);
			}
			int width;
			if ((width = stream.ReadInt32()) <= 0)
			{
				throw ErrorFactory.InvalidFormat("Image_File_Reader_Dds.Image_File_Reader_Dds", "DDS", (ErrorContext)stream, null);
			}
			// Skips the pitch and depth fields.
			stream.Skip(8L);
			if (levelCount == 0)
			{
				levelCount = stream.ReadInt32();
			}
			else
			{
				stream.Skip(4L);
			}
			stream.Skip(44L);
			if (stream.ReadInt32() != 32)
			{
				throw ErrorFactory.InvalidFormat("Image_File_Reader_Dds.Image_File_Reader_Dds", "DDS", (ErrorContext)stream, null);
			}
			int pixelFlags = stream.ReadInt32();
			if ((pixelFlags & 0x200) != 0)
			{
				Diagnostics.Warn(ChannelNode.UnsupportedFeature("DDPF_YUV"));
			}
			PixelFormat format = null;
			bool isCubeMap;
			bool srgb = true;
			if ((pixelFlags & 4) != 0)
			{
				int fourCc = stream.ReadInt32();
				// Turns the four code bytes into a string so it can be compared with known codes.
				string code = TextBuilder.CreateWriter("#@#@").Arg4((char)(fourCc & 0xFF), 1).Arg3((char)((fourCc >> 8) & 0xFF), 1).Arg2((char)((fourCc >> 16) & 0xFF), 1).Arg1((char)((fourCc >> 24) & 0xFF), 1);
				stream.Skip(20L);
				if (code == "DXT1")
				{
					format = PixelFormat.Dxt1;
					ChannelFlags = RenderFlags2.Rgb | RenderFlags2.Alpha;
				}
				else if (code == "DXT5")
				{
					format = PixelFormat.Dxt5;
					ChannelFlags = RenderFlags2.Rgb | RenderFlags2.Alpha;
				}
				else if (code != "DX10")
				{
					Diagnostics.Warn(ChannelNode.UnsupportedFeature(TextBuilder.CreateParser("ddspf = '#'").Arg1(code, (TextEscaper)null)));
				}
			}
			else
			{
				stream.Skip(4L);
				int bitCount = stream.ReadInt32();
				int redMask = stream.ReadInt32();
				int greenMask = stream.ReadInt32();
				int blueMask = stream.ReadInt32();
				int alphaMask = stream.ReadInt32();
				// Masks whose flag bit is clear are zeroed so they cannot match the mask sets
				// below.
				if ((pixelFlags & 1) == 0)
				{
					alphaMask = 0;
				}
				if ((pixelFlags & 0x40) == 0)
				{
					blueMask = (greenMask = (redMask = 0));
				}
				if (bitCount == 8 && alphaMask == 0)
				{
					format = PixelFormat.Luminance8;
					ChannelFlags = RenderFlags2.Gray;
				}
				if (bitCount == 16)
				{
					if (blueMask == 31 && greenMask == 992 && redMask == 31744 && alphaMask == 32768)
					{
						format = PixelFormat.Bgra5551;
						ChannelFlags = RenderFlags2.Rgb | RenderFlags2.Alpha;
					}
					else if (blueMask == 31 && greenMask == 2016 && redMask == 63488 && alphaMask == 0)
					{
						format = PixelFormat.Bgr565;
						ChannelFlags = RenderFlags2.Rgb;
					}
					else if (blueMask == 15 && greenMask == 240 && redMask == 3840 && alphaMask == 61440)
					{
						format = PixelFormat.Bgra4444;
						ChannelFlags = RenderFlags2.Rgb | RenderFlags2.Alpha;
					}
					else if (alphaMask == 65280)
					{
						format = PixelFormat.LuminanceAlpha8;
						ChannelFlags = RenderFlags2.Gray | RenderFlags2.Alpha;
					}
				}
				else if (bitCount == 32 && blueMask == 255 && greenMask == 65280 && redMask == 16711680 && alphaMask == -16777216)
				{
					format = PixelFormat.Bgra8888;
					ChannelFlags = RenderFlags2.Rgb | RenderFlags2.Alpha;
				}
				if (format == null)
				{
					// Masking with 4294967295L widens each mask as unsigned, so negative ints
					// print as their hex bit patterns.
					Diagnostics.Warn(ChannelNode.UnsupportedFeature(TextBuilder.CreateWriter("ddspf = [A:x#,R:x#,G:x#,B:x#]").Arg4(alphaMask & 4294967295L, NumberStyle.Hex).Arg3(redMask & 4294967295L, NumberStyle.Hex).Arg2(greenMask & 4294967295L, NumberStyle.Hex).Arg1(blueMask & 4294967295L, NumberStyle.Hex)));
				}
			}
			stream.Skip(4L);
			int caps2 = stream.ReadInt32();
			// Zero means a plain surface; the one accepted non-zero value marks a cube map, and
			// anything else warns.
			switch (caps2)
			{
			case 0:
				isCubeMap = false;
				break;
			case 65024:
				isCubeMap = true;
				break;
			default:
				Diagnostics.Warn(ChannelNode.UnsupportedFeature(TextBuilder.CreateParser("dwCaps2 = #").Arg1((long)caps2, NumberStyle.Hex)));
				isCubeMap = false;
				break;
			}
			stream.Skip(12L);
			// With no format chosen yet, the extended header is parsed to pick one.
			if (format == null)
			{
				int dxgiFormat = stream.ReadInt32();
				int dimension = stream.ReadInt32();
				int miscFlags = stream.ReadInt32();
				int arraySize = stream.ReadInt32();
				stream.Skip(4L);
				if (dimension != 3)
				{
					Diagnostics.Warn(ChannelNode.UnsupportedFeature(TextBuilder.CreateParser("dx10.resourceDimension = #").Arg1((long)dimension, NumberStyle.Decimal)));
				}
				if ((miscFlags & 4) != 0)
				{
					isCubeMap = true;
				}
				if (arraySize != 1)
				{
					Diagnostics.Warn(ChannelNode.UnsupportedFeature(TextBuilder.CreateParser("dx10.arraySize = #").Arg1((long)arraySize, NumberStyle.Decimal)));
				}
				// Each accepted DXGI code sets the format; the codes that clear srgb are loaded
				// with linear gamma.
				switch (dxgiFormat)
				{
				case 71:
					format = PixelFormat.Dxt1;
					srgb = false;
					ChannelFlags = RenderFlags2.Rgb | RenderFlags2.Alpha;
					break;
				case 72:
					format = PixelFormat.Dxt1;
					ChannelFlags = RenderFlags2.Rgb | RenderFlags2.Alpha;
					break;
				case 77:
					format = PixelFormat.Dxt5;
					srgb = false;
					ChannelFlags = RenderFlags2.Rgb | RenderFlags2.Alpha;
					break;
				case 78:
					format = PixelFormat.Dxt5;
					ChannelFlags = RenderFlags2.Rgb | RenderFlags2.Alpha;
					break;
				case 86:
					format = PixelFormat.Bgra5551;
					ChannelFlags = RenderFlags2.Rgb | RenderFlags2.Alpha;
					break;
				case 91:
				case 93:
					format = PixelFormat.Bgra8888;
					ChannelFlags = RenderFlags2.Rgb | RenderFlags2.Alpha;
					break;
				case 87:
				case 88:
					format = PixelFormat.Bgra8888;
					srgb = false;
					ChannelFlags = RenderFlags2.Rgb | RenderFlags2.Alpha;
					break;
				case 56:
					format = PixelFormat.R16;
					srgb = false;
					ChannelFlags = RenderFlags2.Rgb;
					break;
				case 61:
					format = PixelFormat.R8;
					srgb = false;
					ChannelFlags = RenderFlags2.Rgb;
					break;
				case 85:
					format = PixelFormat.Bgr565;
					ChannelFlags = RenderFlags2.Rgb;
					break;
				default:
					Diagnostics.Warn(ChannelNode.UnsupportedFeature(TextBuilder.CreateParser("dx10.dxgiFormat = #").Arg1((long)dxgiFormat, NumberStyle.Decimal)));
					break;
				}
			}
			SetSourceGamma(srgb ? -2.2 : 1.0);
			SetColorMapping(ColorMapping.Standard);
			SetSize(width, height, RenderFlags2.None);
			// Without a known format, or when no pixel buffer is needed, only the size and
			// metadata are set.
			if (format == null || !NeedsBuffer)
			{
				return;
			}
			// A non-default face only applies to cube maps; otherwise nothing is loaded.
			if (!isCubeMap && face != Orientation.Default)
			{
				return;
			}
			int maxLevels = RenderingUtil.ComputeLevelCount(width, height);
			// A missing or oversized level count falls back to the full chain for this size.
			if (levelCount == 0 || levelCount > maxLevels)
			{
				levelCount = maxLevels;
			}
			// Rejects formats with no bits per pixel and top levels needing more than int.MaxValue
			// bytes, since w*h*bpp/8 must fit an int.
			if (format.BitsPerPixel <= 0 || (long)width * (long)height > ((long)int.MaxValue << 3) / format.BitsPerPixel)
			{
				throw ErrorFactory.InvalidFormat("Image_File_Reader_Dds.Image_File_Reader_Dds", "DDS", (ErrorContext)stream, null);
			}
			image = format.CreateImage(width, height, levelCount);
			image.Flag = srgb;
			if (isCubeMap)
			{
				// Faces are stored one after another, each with its full level chain, so skip that
				// many whole chains to reach the requested face.
				stream.Skip((long)LevelSize(image, true) * (int)face);
			}
			SampleLevel level = image;
			// One buffer, sized for the first level, is reused for each later level.
			ByteBuffer buffer = ByteBuffer.Allocate(LevelSize(level, false));
			try
			{
				for (int i = 0; i < levelCount && level != null; level = level.NextLevel, i++)
				{
					// Window the buffer to exactly this level's size so that ReadFully reads one
					// level.
					buffer.SetWindow(0, LevelSize(level, false));
					stream.ReadFully(buffer);
					buffer.Flip();
					buffer.CopyRange(0, level.Data, 0, buffer.Remaining);
				}
			}
			finally
			{
				buffer.Dispose();
			}
		}
		catch (System.Exception)
		{
			Dispose();
			throw;
		}
	}

	/// <summary>
	/// Byte size of a level from its padded dimensions, adding every following level recursively
	/// when includeChain is set. Example: padded 8x8 at 4 bits per pixel gives 8*8*4 &gt;&gt; 3 =
	/// 32 bytes. The checked cast throws if the total overflows an int.
	/// </summary>
	private static int LevelSize(SampleLevel level, bool includeChain)
	{
		if (level == null)
		{
			return 0;
		}
		int paddedWidth = level.PaddedWidth;
		int paddedHeight = level.PaddedHeight;
		long size = (long)paddedWidth * (long)paddedHeight * level.Format.BitsPerPixel >> 3;
		if (includeChain)
		{
			size += LevelSize(level.NextLevel, true);
		}
		return checked((int)size);
	}
}
