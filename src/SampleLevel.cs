using System;

/// <summary>Holds the packed pixel data of one mipmap level and links to the next (lower) level.
/// The storage layout is determined by the pixel format, see the Format property.</summary>
internal abstract partial class SampleLevel : DisposableBase, IBufferView, IEquatable<SampleLevel>, IScanner, IGridLayout, IToggleable, IAcquirable<SampleLevel>, Disposable, IDisposableResource, IDisposable, IFactory
{
	protected readonly int texelBits;      // bits per texel
	protected PixelFormat Format2;         // texel encoding format
	protected readonly int Height2;        // raw unpadded height
	protected readonly int PaddedHeight2;  // height rounded up to the format's block size
	protected readonly int LevelDepth;
	protected bool flag;
	protected readonly int rowBytes;       // bytes per padded row
	[Borrowed]
	protected internal ByteBuffer Data;    // in-memory pixel buffer

	protected readonly int Width2;         // raw unpadded width
	protected readonly int PaddedWidth2;   // width rounded up to the format's block size

	[Borrowed]
	private SampleLevel _mipmap;  // next (lower) mipmap level in the list

	#region Abstract stuff

	protected abstract void WriteLevel(ByteBuffer src, int xOff, int yOff, int srcW, int srcH, ByteBuffer tmp);
	protected abstract int EncodeLevel(ByteBuffer buf, int xOff, int yOff, int srcW, int srcH, ByteBuffer tmp);
	protected abstract void WriteTexels(ColorBuffer dst, int xOff, int yOff);
	protected abstract void ReadTexels(ColorBuffer src, int xOff, int yOff);

	#endregion

	#region Texel buffer class cache

	public static IBinder<SampleLevel> Factory { get { return TexelBufferTypes.Instance.Binder(); } }

	public ConfigValue ToConfig() { return Factory.ToConfig(this); }

	#endregion

	#region Properties

	/// <summary>Raw texel buffer size, in bytes. Includes all lower mipmaps recursively.</summary>
	public int ByteSize { get { return (int)((long)PaddedWidth2 * PaddedHeight2 * texelBits >> 3) + (_mipmap == null ? 0 : _mipmap.ByteSize); } }

	public PixelFormat Format { get { return Format2; } }
	public int Height { get { return Height2; } }
	public int PaddedHeight { get { return PaddedHeight2; } }

	/// <summary>Raw texel buffer size, in bytes. Includes all lower mipmaps recursively.</summary>
	long IBufferView.ByteSize { get { return ((long)PaddedWidth2 * PaddedHeight2 * texelBits >> 3) + ArrayUtil.SizeOf(_mipmap); } }

	/// <summary>Next (lower) mipmap level in the list. May be null if no next level exists.</summary>
	public SampleLevel NextLevel { get { return _mipmap; } }

	/// <summary>Gets the total mipmap levels, including this and all child mipmaps.</summary>
	public int LevelCount { get { return 1 + (_mipmap == null ? 0 : _mipmap.LevelCount); } }

	public bool Flag
	{
		get { return flag; }
		set
		{
			flag = value;
			if (_mipmap != null)
				_mipmap.Flag = value;
		}
	}

	/// <summary>Gets the raw unpadded texture width.</summary>
	public int Width { get { return Width2; } }
	/// <summary>Gets the padded texture width.</summary>
	public int PaddedWidth { get { return PaddedWidth2; } }

	PixelFormat IGridLayout.Frame { get { return Format2; } }
	int IGridLayout.Columns { get { return Height2; } }
	int IGridLayout.Rows { get { return LevelCount; } }
	int IGridLayout.Spacing { get { return Width2; } }
	bool IToggleable.IsEnabled { get { return flag; } set { Flag = value; } }

	#endregion

	#region Factory methods

	/// <summary>
	/// Peeks into the received data and creates the correct sub-class with its contents.
	/// </summary>
	/// <param name="ascii85txb">Binary stream data in base85 text-encoded format.</param>
	[Configure]
	[Factory]
	public static SampleLevel FromBase85(string ascii85txb)
	{
		using (var mem = MemoryTextStream.FromString(ascii85txb))
			return Read(Base85Codec.Decode(mem), true);
	}

	[Configure]
	[Factory]
	public static SampleLevel LoadFile(FilePath file, bool forceNormalAlpha = true)
	{
		return Read(PathExtensions.OpenStream(file, FileFlags.Sequential, 65536), forceNormalAlpha);
	}

	/// <param name="stream">Binary stream source. Disposed when done.</param>
	[Configure]
	[Factory]
	public static SampleLevel Read([Borrowed] BinaryStream stream, bool forceNormalAlpha = true)
	{
		try
		{
			return ReadTxb(stream, stream, forceNormalAlpha);
		}
		finally
		{
			stream.Dispose();
		}
	}

	/// <summary>
	/// Peeks into the received data and creates the correct sub-class with its contents.
	/// </summary>
	/// <param name="tryReader">Binary stream source.</param>
	/// <param name="context">Source context. Optional.</param>
	/// <param name="forceNormalAlpha">Value of the flag, combined with the stored one.</param>
	[Configure]
	[Factory]
	public static SampleLevel ReadTxb(ByteReader tryReader, ErrorContext context = null, bool forceNormalAlpha = true)
	{
		IGridLayout info = ReadInfoFrom(tryReader, context);
		SampleLevel tgt = info.Frame.TxlEmptyBuffer(info.Spacing, info.Columns, info.Rows);
		tgt.Flag = forceNormalAlpha && info.IsEnabled;
		long storedBytes = ArrayUtil.ReadVarLong(tryReader);
		// The stored payload length must fit an int buffer; zero or negative means a corrupt
		// header.
		if (storedBytes <= 0 || storedBytes > int.MaxValue)
			throw Remote("TexelBuffer.ReadTXB", context, null);
		// Safe narrowing, since the range was checked just above.
		int totalBytes = (int)storedBytes;
		using (var cmp = ByteBuffer.Allocate(totalBytes))
		{
			tryReader.ReadBuffer(cmp);
			// onto the reconstruction of all the mipmap levels
			tgt.BufferDecode(cmp.Flip(), 0, 0);
			return tgt;
		}
	}

	public static sbyte[] ExtractData(ConfigValue config)
	{
		return IOUtils.FromBase85(Factory.Name.NewConfig().CopyFrom(config.RequireNonNull()).GetString("data", false));
	}

	[Configure]
	public static Drawing CreateReader(IUnitValue source, PixelFormat format, int levels = 0, FilePath path = null, bool forceNormalAlpha = true)
	{
		return new TexelBufferReader(source, path, format, levels, forceNormalAlpha);
	}

	public static IGridLayout ReadInfo(FilePath file)
	{
		return ReadInfoStream(PathExtensions.OpenStream(file, FileFlags.Sequential, 65536));
	}

	public static IGridLayout ReadInfoStream([Borrowed] BinaryStream stream)
	{
		try
		{
			return ReadInfoFrom(stream, stream);
		}
		finally
		{
			stream.Dispose();
		}
	}

	public static IGridLayout ReadInfoFrom(ByteReader tryReader, ErrorContext context = null)
	{
		// Fixed magic number that starts every TXB stream; WriteTo writes the same constant.
		if (tryReader.ReadLong() != 727905341837694089L)
			throw Remote("TexelBuffer.ReadTXBInfo", context, null);
		// Version 1 has no flag byte; version 2 adds one after the mipmap count.
		int version = (int)ArrayUtil.ReadVarLong(tryReader);
		if (version != 1 && version != 2)
			throw Remote("TexelBuffer.ReadTXBInfo", context, new TextLogBuilder("Unknown format version: #").Render(version, NumberStyle.Default));
		long high = tryReader.ReadLong();
		long low = tryReader.ReadLong();
		Guid128 guid = new Guid128(high, low);
		PixelFormat format = FormatRegistry.Find(guid).GetInstance() as PixelFormat;
		if (format == null)
			throw Remote("TexelBuffer.ReadTXBInfo", context, new TextLogBuilder("Unknown texture format: #").Render(guid.ToString(), null));
		long storedWidth = ArrayUtil.ReadVarLong(tryReader);
		long storedHeight = ArrayUtil.ReadVarLong(tryReader);
		// Narrowed here and compared with the stored long below, so a width or height past int
		// range is rejected instead of wrapping.
		int width = (int)storedWidth;
		int height = (int)storedHeight;
		// FitsBuffer rejects sizes whose padded byte count would overflow the int used to allocate
		// the pixel buffer.
		if (width <= 0 || height <= 0 || width != storedWidth || height != storedHeight || !FitsBuffer(format, width, height))
			throw Remote("TexelBuffer.ReadTXBInfo", context, new TextLogBuilderLevel2("Bad texture size: #x#").Append(width, NumberStyle.Default).Render(height, NumberStyle.Default));
		// Read as an unsigned byte, so at most 255 levels; zero is rejected.
		int levels = tryReader.ReadUByte();
		if (levels <= 0)
			throw Remote("TexelBuffer.ReadTXBInfo", context, new TextLogBuilder("Bad mipmap count: #").Render(levels, NumberStyle.Default));
		// Version 1 streams carry no flag and default to true.
		bool hasValidFlag = version >= 2 ? tryReader.ReadSByte() != 0 : true;
		return new TexelBufferInfo(width, height, levels, format, hasValidFlag);
	}

	public static ConfigValue FromConfigEmbedded(sbyte[] data)
	{
		try
		{
			return TexelBufferTypes.Instance.Binder().Type.NewConfig().NewInstance().SetString("data", IOUtils.ToBase85(data, 0, data.Length));
		}
		catch (ConfigException cx)
		{
			TinmanException.ReportImpossible("TexelBuffer.ToConfigEmbedded", cx);
			return null;
		}
	}

	public SampleLevel Clone() { return (SampleLevel)TryAcquire(); }

	/// <summary>
	/// Reads the buffer data from the source buffer at the specified offset, recursively including mipmaps if present.
	/// </summary>
	/// <param name="src">Source buffer.</param>
	/// <param name="xOff">X offset in pixels.</param>
	/// <param name="yOff">Y offset in pixels.</param>
	public void BufferDecode(ByteBuffer src, int xOff, int yOff)
	{
		// The payload starts with a hash of the format id, so data encoded for another format is
		// refused before any texel is touched.
		if (src.ReadInt(ByteOrder.BigEndian) != HashCodeCombiner.CombineString(Format2.Id, 0, true))
			throw Remote("TexelBuffer.BufferDecode");
		// The stored level count must equal this buffer's chain length, or the per-level streams
		// would not line up.
		if ((src.ReadByte() & 0xff) != LevelCount)
			throw Remote("TexelBuffer.BufferDecode");
		int srcW = (int)ArrayUtil.ReadVarLong(src);
		int srcH = (int)ArrayUtil.ReadVarLong(src);
		// The decoded region must lie wholly inside this level.
		if (srcW <= 0 || xOff + srcW > Width2 || srcH <= 0 || yOff + srcH > Height2)
			throw Remote("TexelBuffer.BufferDecode");
		// Scratch buffer shared by all levels; each level rewinds it before use.
		ByteBuffer tmp = CreateScratch();
		SampleLevel level = this;
		do
		{
			if (tmp != null) tmp.Rewind();
			level.WriteLevel(src, xOff, yOff, srcW, srcH, tmp);
			// step down to the next mipmap level
			level = level._mipmap;
			// Halve the region's end and start separately, then subtract, so odd offsets keep the
			// covered area. Example: xOff 3, srcW 5 gives end 8 to 4, start 1, width 3.
			srcW = xOff + srcW >> 1;
			srcH = yOff + srcH >> 1;
			xOff >>= 1;
			yOff >>= 1;
			srcW -= xOff;
			srcH -= yOff;
		} while (level != null && srcW > 0 && srcH > 0);
		if (tmp != null) tmp.Dispose();
	}

	/// <summary>
	/// Copies the internal buffer content into the buffer, recursively including mipmaps if present.
	/// Will signal overflow if the target buffer can't accommodate; the return value is then the
	/// bitwise complement of the minimum size needed to hold all the encoded content.
	/// </summary>
	/// <param name="buf">Target buffer.</param>
	/// <param name="xOff">X offset in pixels.</param>
	/// <param name="yOff">Y offset in pixels.</param>
	/// <param name="srcW">Source width in pixels.</param>
	/// <param name="srcH">Source height in pixels.</param>
	/// <returns>Bytes written to buffer. Negative value on overflow.</returns>
	public int Scan(ByteBuffer buf, int xOff, int yOff, int srcW, int srcH)
	{
		// 5 bytes cover the 4-byte format hash plus the 1-byte level count; the two sizes are
		// variable-length.
		int dataSize = 5 + ArrayUtil.VarLongSize(srcW) + ArrayUtil.VarLongSize(srcH); // fmt + mipmap count + w + h
		// On overflow the header is skipped, but levels are still measured so the caller learns
		// the full size needed.
		bool overflow = dataSize > buf.Remaining;
		if (!overflow)
		{
			// Texture format
			buf.WriteInt(HashCodeCombiner.CombineString(Format2.Id, 0, true), ByteOrder.BigEndian);
			// Mipmap count
			buf.PutByte((sbyte)LevelCount);
			// buffer size
			ArrayUtil.WriteVarLong(buf, srcW);
			ArrayUtil.WriteVarLong(buf, srcH);
		}
		// do the surface
		ByteBuffer scratch = CreateScratch();
		SampleLevel level = this;
		do
		{
			if (scratch != null) scratch.Rewind();
			// Region sizes are raised to at least one block, since block formats cannot encode
			// less.
			int levelSize = level.EncodeLevel(buf, xOff, yOff, MathUtil.Max(Format2.BlockSize, srcW), MathUtil.Max(Format2.BlockSize, srcH), scratch);
			if (levelSize < 0)
			{
				// requested more data, signal a fail, but continue with count for caller
				overflow = true;
				// EncodeLevel reports overflow as the complement of the needed size; undo it to
				// keep summing.
				levelSize = ~levelSize;
			}
			dataSize += levelSize;

			// see about mipmaps
			level = level._mipmap;
			srcW = xOff + srcW >> 1;
			srcH = yOff + srcH >> 1;
			xOff >>= 1;
			yOff >>= 1;
			srcW -= xOff;
			srcH -= yOff;
		} while (level != null && srcW > 0 && srcH > 0);
		if (scratch != null) scratch.Dispose();
		// Complement keeps the total recoverable: WriteTo uses -1 - size, which equals ~size.
		return overflow ? ~dataSize : dataSize;  // set sign for overflow indication
	}

	#endregion

	#region Conversions

	/// <summary>Converts the underlying data to a new texture format, including all mipmaps.
	/// Disposes this instance unless it is returned unchanged.</summary>
	[Configure]
	[Releases]
	public SampleLevel ConvertTo(PixelFormat target, bool forceNormalAlpha)
	{
		// Returns the same instance only when neither format nor flag changes; otherwise this
		// instance is disposed below.
		if (Format2 == target && flag == forceNormalAlpha)
			return this;
		SampleLevel ret = target.TxlEmptyBuffer(Width, Height, LevelCount);
		ret.Flag = forceNormalAlpha;
		// color; apply mipmaps
		SampleLevel sourceLevel = this;
		SampleLevel targetLevel = ret;
		// One full-size color buffer is reused for every level; smaller levels use only its
		// top-left part.
		ColorBuffer dst = ColorBuffer.Create(Width, Height);
		while (sourceLevel != null)
		{
			sourceLevel.WriteRegion(dst, 0, 0);
			targetLevel.ReadRegion(dst, 0, 0);
			sourceLevel = sourceLevel.NextLevel;
			targetLevel = targetLevel.NextLevel;
		}
		dst.MarkDirty();

		// done
		Dispose();
		return ret;
	}

	/// <summary>Converts the underlying data to a new texture format and/or resolution.
	/// Disposes this instance unless it is returned unchanged.</summary>
	[Configure]
	[Releases]
	public SampleLevel Resize(int width, int height, PixelFormat fmt_nullSame, bool forceNormalAlpha)
	{
		// Returns the same instance only when neither size, format nor flag changes.
		if (width == Width2 && height == Height2 && (fmt_nullSame ?? Format2) == Format2 && flag == forceNormalAlpha)
			return this;
		PixelFormat tgt = fmt_nullSame ?? Format2;
		// decode current
		ColorBuffer dst;
		WriteRegion(dst = ColorBuffer.Create(Width2, Height2), 0, 0);
		// scale
		width = tgt.ActualWidth(width);
		// Height goes through ActualWidth as well, so both dimensions get the same format
		// rounding.
		height = tgt.ActualWidth(height);
		// Passes 1 level when there is no mipmap chain and 0 otherwise; the level count semantics
		// are set by TxlEmptyBuffer.
		SampleLevel ret = tgt.TxlEmptyBuffer(width, height, _mipmap == null ? 1 : 0);
		ret.Flag = forceNormalAlpha;
		ret.CopyRegion(dst.Scale(width, height), PlanTier.Default);
		// cleanup
		Dispose();
		return ret;
	}

	#endregion

	#region Equals

	public bool Equals(SampleLevel other)
	{
		if (other == null)
			return false;
		if (other == this)
			return true;
		if (Width2 != other.Width2 || Height2 != other.Height2 || Format2 != other.Format2)
			return false;
		// Byte-by-byte compare of the whole padded buffer, padding included, then recursion down
		// the mipmap chain.
		if (Data.Capacity != other.Data.Capacity)
			return false;
		for (int i = 0; i < Data.Capacity; i++)
			if (Data.GetByteAt(i) != other.Data.GetByteAt(i))
				return false;
		return _mipmap == null ? other._mipmap == null : _mipmap.Equals(other._mipmap);
	}

	#endregion

	#region Pixel transfer

	public void WriteRegion(ColorBuffer dst, int xOff = 0, int yOff = 0)
	{
		WriteTexels(dst, xOff, yOff);
	}

	public void ReadRegion(ColorBuffer src, int xOff = 0, int yOff = 0)
	{
		ColorBuffer region = src;
		int availableWidth = src.Width4 - xOff;
		int availableHeight = src.Height4 - yOff;
		// When the source is smaller than this level past the offset, the region is cropped and
		// padded to full size so ReadTexels never reads past it.
		if (availableWidth < Width2 || availableHeight < Height2)
		{
			region = (ColorBuffer)src.Crop(xOff, yOff, availableWidth, availableHeight);
			region = region.ResizeCanvas(Width2, Height2, 0L);
		}
		ReadTexels(region, region == src ? xOff : 0, region == src ? yOff : 0);
	}

	public void CopyRegion(ColorBuffer src, PlanTier tier = PlanTier.Default)
	{
		// The canvas is grown to at least this level's size before reading; each lower level then
		// gets a downsampled copy.
		ReadRegion(src.ExtendCanvas(MathUtil.Max(Width, src.Width4), MathUtil.Max(Height, src.Height4)), 0, 0);
		if (_mipmap != null)
			_mipmap.CopyRegion(src.Downsample(null, tier, false), PlanTier.Default);
	}

	#endregion

	#region Serialization in/out

	public string ToBase85()
	{
		try
		{
			using (var mem = new MemoryTextStream(1024L))
			{
				// The encoder writes through a clone of the text stream; WriteStream disposes that
				// clone, leaving mem open for reading.
				WriteStream(Base85Codec.Encode(mem.Clone(), 0, FormatOptions.Ascii85));
				return mem.SwitchToRead().ReadToEnd();
			}
		}
		catch (ArchiveIoException cx)
		{
			TinmanException.ReportImpossible("TexelBuffer.ToBase85", cx);
			return null;
		}
	}

	public void Save(FilePath outFile)
	{
		WriteStream(PathExtensions.OpenStream(outFile, FileFlags.Write | FileFlags.Update | FileFlags.Sequential, 65536));
	}

	/// <summary>Writes current object to a stream, flushes it and disposes it when done, regardless of success.</summary>
	public void WriteStream([Borrowed] BinaryStream outFile)
	{
		try
		{
			WriteTo(outFile);
			outFile.Flush();
		}
		finally
		{
			outFile.Dispose();
		}
	}

	/// <summary>
	/// Writes current object in the TXB format.
	/// </summary>
	/// <param name="txb">Stream to write to.</param>
	public void WriteTo(ISerializableStream txb)
	{
		txb.WriteLong(727905341837694089L);
		ArrayUtil.WriteVarLong(txb, 2L);         // file version
		Guid128 fmt = Format2.Descriptor.Guid;
		txb.WriteLong(fmt.High);                 // texture format
		txb.WriteLong(fmt.Low);
		ArrayUtil.WriteVarLong(txb, Width2);     // texture size, WxH
		ArrayUtil.WriteVarLong(txb, Height2);
		// LevelDepth counts this level plus all lower ones, matching LevelCount.
		txb.WriteByte((sbyte)LevelDepth);        // mipmap count
		// Flag byte, read back only for version 2 streams.
		txb.WriteByte(flag ? (sbyte)1 : (sbyte)0);
		// construction needs a build buffer, grow
		ByteBuffer buf = ByteBuffer.Allocate(ByteSize);
		try
		{
			int size = Scan(buf, 0, 0, Width2, Height2);
			if (size < 0)
			{
				buf.Dispose();
				// On overflow Scan returned ~needed, so -1 - size is the exact needed byte count.
				buf = ByteBuffer.Allocate(-1 - size);
				Scan(buf, 0, 0, Width2, Height2);
			}
			buf.Flip();
			// Length prefix read back by ReadTxb, which rejects values outside 1..int.MaxValue.
			ArrayUtil.WriteVarLong(txb, buf.Remaining);
			// do data
			txb.Write(buf);
		}
		finally
		{
			buf.Dispose();
		}
	}

	#endregion

	#region Ctor/internals

	/// <summary>Protected constructor for sub-classes.</summary>
	/// <param name="width">Raw texture width.</param>
	/// <param name="height">Raw texture height.</param>
	/// <param name="format">Buffer format spec.</param>
	/// <param name="mipmap">Link to next (lower) mipmap level's buffer.</param>
	protected SampleLevel(int width, int height, PixelFormat format, [Borrowed] SampleLevel mipmap) : base(false)
	{
		Width2 = width;
		Height2 = height;
		Format2 = format;
		_mipmap = mipmap;
		flag = true;

		int blockSize = format.BlockSize;
		// Pads to whole blocks. Example: width 10, block 4 gives 12.
		PaddedWidth2 = MathUtil.CeilDiv(width, blockSize) * blockSize;
		PaddedHeight2 = MathUtil.CeilDiv(height, blockSize) * blockSize;
		texelBits = format.BitsPerTexel;
		// Bytes per padded row. Example: 12 texels at 16 bits gives 24 bytes.
		rowBytes = PaddedWidth2 * texelBits >> 3;
		LevelDepth = mipmap == null ? 1 : mipmap.LevelDepth + 1;

		// Computed in long, then narrowed; FitsBuffer is checked on the read path.
		Data = ByteBuffer.Allocate((int)((long)PaddedWidth2 * PaddedHeight2 * texelBits >> 3));
	}

	[Configure]
	protected virtual ByteBuffer CreateScratch()
	{
		// Null means no scratch; every caller checks for null before using it.
		return null;
	}

	/// <summary>Disposal, as per need.</summary>
	protected override void ReleaseResources()
	{
		// Lower levels are owned and disposed along with this one.
		if (_mipmap != null)
		{
			_mipmap.Dispose();
			_mipmap = null;
		}
		if (Data != null)
		{
			Data.Dispose();
			Data = null;
		}
		Format2 = null;
		base.ReleaseResources();
	}

	#endregion

	#region Misc/Ex

	private static bool FitsBuffer(PixelFormat format, int width, int height)
	{
		long blockSize = format.BlockSize;
		long bits = format.BitsPerTexel;
		// Formats with no block size or bit count skip the size check.
		if (blockSize <= 0 || bits <= 0)
			return true;
		long paddedWidth = (width + blockSize - 1) / blockSize * blockSize;
		long paddedHeight = (height + blockSize - 1) / blockSize * blockSize;
		// Checks the padded texel count and the byte count, both limited to int range.
		return paddedWidth * paddedHeight <= int.MaxValue && paddedWidth * paddedHeight <= (long)int.MaxValue * 8 / bits;
	}

	private static ArchiveIoException Remote(string msg, ErrorContext context = null, string extra = null)
	{
		return ArchiveIoException.ForInvalidFile(msg, context == null ? FilePath.None : context.Path, "TXB", extra);
	}

	private ArchiveIoException Remote(string msg)
	{
		return ArchiveIoException.ForDataFormat(msg, new TextLogBuilder("TexelBuffer/#").Render(Format2.Id, null), null);
	}

	#endregion
}
