/// <summary>
/// Decodes the first image of a GIF file into rows of palette colours, and a Radiance RGBE file
/// into rows of high-dynamic-range colours. The GIF constructor reads the header, colour tables and
/// extension blocks directly from the stream. It then chains the pixel data through
/// GifImageDataStream, which removes the sub-block length bytes, and GifLzwStream, which expands
/// the LZW codes into one palette index per byte. ReadRows turns those indices into colours through
/// the palette. Interlaced GIF data is buffered in full when the vertical axis is requested, so
/// rows can be fetched in display order. HdrImageReader parses its text header and resolution line,
/// decodes the whole raster on the first ReadRows call, and then maps each output pixel through the
/// orientation taken from the resolution line.
/// </summary>
internal sealed class GifImageReader : ChannelNode
{
    /// <summary>
    /// ARGB colours, one per palette index, filled by ReadColorTable. A local colour table replaces
    /// the global one.
    /// </summary>
    private int[] palette;
    /// <summary>
    /// Palette indices of the whole image, kept in stored (interlace pass) order. Non-null only for
    /// interlaced images read with the vertical axis set.
    /// </summary>
    private sbyte[] interlacedPixels;
    [Borrowed]
    private BinaryStream pixelStream;
    /// <summary>
    /// Disposes the decoder chain, whose innermost stream disposes the source stream it borrowed.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (pixelStream != null)
        {
            pixelStream.Dispose();
            pixelStream = null;
        }
        palette = null;
        interlacedPixels = null;
        base.ReleaseResources();
    }
    /// <summary>
    /// Emits one row of colours. When interlacedPixels is set, the row is taken from the buffer at
    /// its stored position. Otherwise the next width bytes are read in order from the LZW stream.
    /// </summary>
    protected override void ReadRows(int row, AudioChunk target)
    {
        int width = Width;
        if (interlacedPixels != null)
        {
            int height = Height;
            int offset;
            // GIF interlacing stores rows in four passes: every 8th row from 0, every 8th from 4,
            // every 4th from 2, then the odd rows. The low three bits of the row show which pass
            // holds it.
            int pass = row & 7;
            switch (pass)
            {
                case 0:
                    row >>= 3;
                    break;
                case 4:
                    // Pass 2 comes after the (height-1>>3)+1 rows of pass 1. For example, with
                    // height 10, pass 1 holds rows 0 and 8, so display row 4 maps to stored row
                    // 1+0+1 = 2.
                    row = (height - 1 >> 3) + (row - 4 >> 3) + 1;
                    break;
                case 2:
                case 6:
                    // Rows 2 and 6 modulo 8 both belong to pass 3. They follow passes 1 and 2.
                    // With height 10, row 2 maps to 1+0+0+2 = 3 and row 6 maps to 4.
                    row = (height - 1 >> 3) + (height - 5 >> 3) + (row - 2 >> 2) + 2;
                    break;
                default:
                    // Odd rows are in pass 4, after the three earlier passes. With height 10, row
                    // 1 maps to 1+0+1+0+3 = 5 and row 3 maps to 6.
                    row = (height - 1 >> 3) + (height - 5 >> 3) + (height - 3 >> 2) + (row - 1 >> 1) + 3;
                    break;
            }
            offset = row * width;
            for (int column = 0; column < width; column++)
            {
                // The mask undoes the sign extension of the sbyte, so that indices 128 to 255 stay
                // positive.
                WritePixel(interlacedPixels[offset + column] & 255, column, target);
            }
        }
        else
        {
            for (int column = 0; column < width; column++)
            {
                // Each byte the LZW stream yields is one palette index.
                WritePixel(pixelStream.ReadUInt8(), column, target);
            }
        }
        this.CompleteRow(target);
    }
    /// <summary>
    /// Skips count bytes of decoded LZW output.
    /// </summary>
    protected override void DiscardRows(int count)
    {
        pixelStream.Skip(count);
    }
    /// <summary>
    /// Parses the GIF stream up to the first image descriptor and sets up pixel decoding. It throws
    /// an invalid-file error for a bad signature, bad version, malformed block, bad size or missing
    /// colour table. On any failure it disposes itself before rethrowing.
    /// </summary>
    internal GifImageReader(Axes axes, [Borrowed] BinaryStream stream) : base(axes)
    {
        try
        {
            Settings = ImageDefaults.Indexed;
            SourcePath = stream.SourcePath;
            // Wraps the source before the header is read. The image-data wrapper reads nothing
            // until it is first asked for bytes, so the header reads that follow go straight to
            // the source.
            pixelStream = new GifImageDataStream(stream);
            pixelStream.Order = ByteOrder.LittleEndian;
            Metadata.SetFormat("GIF", (ExpressionNode)null);
            // Checks the four-byte signature.
            if (stream.ReadUInt8() != 71 || stream.ReadUInt8() != 73 || stream.ReadUInt8() != 70 || stream.ReadUInt8() != 56)
            {
                throw ArchiveIoException.ForInvalidFile("Image_File_Reader_Gif.Image_File_Reader_Gif", stream.SourcePath, "GIF", "bad header");
            }
            int colorCount, transparentIndex, width, height;
            bool interlaced;
            RenderFlags2 flags;
            // Checks the two version bytes that follow the signature.
            int version = stream.ReadUInt8();
            if (version != 55 && version != 57 || stream.ReadUInt8() != 97)
            {
                throw ArchiveIoException.ForInvalidFile("Image_File_Reader_Gif.Image_File_Reader_Gif", stream.SourcePath, "GIF", "bad header");
            }
            // Skips the logical screen width and height.
            stream.Skip(4L);
            // In the packed screen byte, bit 7 flags a global colour table, and the low three bits
            // give its size. The colour count is 1 << ((bits)+1), so 0 gives 2 colours and 7 gives
            // 256.
            int packed = stream.ReadUInt8();
            bool hasGlobalTable = (packed & 128) != 0;
            colorCount = 1 << (packed & 7) + 1;
            // Skips the background colour index and the pixel aspect byte.
            stream.Skip(2L);
            if (hasGlobalTable)
            {
                ReadColorTable((ByteReader)stream, colorCount);
            }
            transparentIndex = -1;
            width = 0;
            height = 0;
            interlaced = false;
            // Walks the blocks until the first image descriptor or the trailer. Extension blocks
            // continue the loop. Any other block type, and the end of either case, falls through
            // to the break.
            while (true)
            {
                int blockType = stream.ReadUInt8();
                if (blockType != 59)
                {
                    if (blockType == 33)
                    {
                        int label = stream.ReadUInt8();
                        int blockSize = stream.ReadUInt8();
                        // Graphics control extension: only its transparency flag and index are
                        // used here, and the delay time is skipped.
                        if (label == 249)
                        {
                            int controlFlags = stream.ReadUInt8();
                            stream.Skip(2L);
                            transparentIndex = stream.ReadUInt8();
                            // Bit 0 of the control flags marks the transparency index as valid.
                            // Without it, the index is discarded.
                            if ((controlFlags & 1) == 0)
                            {
                                transparentIndex = -1;
                            }
                            // The extension must end with a zero-length terminator.
                            if (stream.ReadUInt8() == 0)
                            {
                                continue;
                            }
                            throw ArchiveIoException.ForInvalidFile("Image_File_Reader_Gif.Image_File_Reader_Gif", stream.SourcePath, "GIF", "bad graphics control extension block");
                        }
                        // For any other extension, the fixed first block is skipped, then every
                        // data sub-block until a zero length.
                        stream.Skip(blockSize);
                        int subBlockSize;
                        while ((subBlockSize = stream.ReadUInt8()) != 0)
                        {
                            stream.Skip(subBlockSize);
                        }
                        continue;
                    }
                    if (blockType == 44)
                    {
                        // Skips the image's left and top position.
                        stream.Skip(4L);
                        width = stream.ReadUInt16();
                        height = stream.ReadUInt16();
                        int imagePacked = stream.ReadUInt8();
                        bool hasLocalTable = (imagePacked & 128) != 0;
                        // Bit 6 marks interlaced row order. The low three bits give the local
                        // table size, in the same way as the global one.
                        interlaced = (imagePacked & 64) != 0;
                        colorCount = 1 << (imagePacked & 7) + 1;
                        if (hasLocalTable)
                        {
                            ReadColorTable((ByteReader)stream, colorCount);
                        }
                        // The LZW stream accepts only a minimum code size from 1 to 8 bits. Its
                        // codes can grow to 12 bits.
                        int minCodeSize = stream.ReadUInt8();
                        if (minCodeSize < 1 || minCodeSize > 8)
                        {
                            throw ArchiveIoException.ForInvalidFile("Image_File_Reader_Gif.Image_File_Reader_Gif", stream.SourcePath, "GIF", "bad LZW minimum code size");
                        }
                        pixelStream = new GifLzwStream(pixelStream, minCodeSize, 12);
                    }
                    else
                    {
                        throw ArchiveIoException.ForInvalidFile("Image_File_Reader_Gif.Image_File_Reader_Gif", stream.SourcePath, "GIF", "bad block structure");
                    }
                }
                break;
            }
            // Also catches a file that reaches the trailer without any image descriptor, because
            // width and height are still 0.
            if (width <= 0 || height <= 0)
            {
                throw ArchiveIoException.ForInvalidFile("Image_File_Reader_Gif.Image_File_Reader_Gif", stream.SourcePath, "GIF", TextBuilder.CreateEncoder("bad image size: # x #").Arg((long)width, NumberStyle.Decimal).ArgLast((long)height, NumberStyle.Decimal));
            }
            if (palette == null)
            {
                throw ArchiveIoException.ForInvalidFile("Image_File_Reader_Gif.Image_File_Reader_Gif", stream.SourcePath, "GIF", "no color table");
            }
            // An out-of-range transparent index is ignored. Otherwise, clearing the top byte gives
            // that entry alpha 0.
            if (transparentIndex >= 0 && transparentIndex < palette.Length)
            {
                palette[transparentIndex] &= 16777215;
            }
            // One pass over the palette sets HasAlpha if any entry is not fully opaque, and Color
            // if any entry has unequal channels. Grayscale is set only when no entry set Color.
            flags = RenderFlags2.None;
            foreach (int color in palette)
            {
                int alpha = color >> 24 & 255;
                int red = color >> 16 & 255;
                int green = color >> 8 & 255;
                int blue = color & 255;
                if (alpha != 255)
                {
                    flags |= RenderFlags2.HasAlpha;
                }
                if (red != blue || blue != green)
                {
                    flags |= RenderFlags2.Color;
                }
            }
            if ((flags & RenderFlags2.Color) == 0)
            {
                flags |= RenderFlags2.Grayscale;
            }
            // Only interlaced images read with the vertical axis are buffered. ReadRows then
            // fetches rows out of order, which a forward-only stream cannot do.
            if ((axes & Axes.Vertical) != 0 & interlaced)
            {
                // Keeps width * height within int range before the buffer is allocated.
                if (width > int.MaxValue / height)
                {
                    throw ArchiveIoException.ForInvalidFile("Image_File_Reader_Gif.Image_File_Reader_Gif", stream.SourcePath, "GIF", TextBuilder.CreateEncoder("bad image size: # x #").Arg((long)width, NumberStyle.Decimal).ArgLast((long)height, NumberStyle.Decimal));
                }
                interlacedPixels = new sbyte[width * height];
                for (int row = 0; row < height; row++)
                {
                    for (int column = 0; column < width; column++)
                    {
                        interlacedPixels[row * width + column] = pixelStream.ReadInt8();
                    }
                }
            }
            SetGamma(-2.2);
            this.SetColorMapping(ColorMapping.Default);
            this.InitializeImage(width, height, flags);
        }
        catch (System.Exception)
        {
            Dispose();
            throw;
        }
    }
    /// <summary>
    /// Writes one palette entry to a column. An index past the end of a smaller palette becomes a
    /// transparent pixel rather than an out-of-range read.
    /// </summary>
    private void WritePixel(int index, int column, AudioChunk target)
    {
        if (index >= palette.Length)
        {
            target.SetTransparent(column);
            return;
        }
        target.SetColor(column, PackedColor.FromArgb8888(palette[index], true));
    }
    /// <summary>
    /// Reads count RGB triples and stores each as opaque ARGB. For example, 10 20 30 becomes
    /// 0xFF0A141E.
    /// </summary>
    private void ReadColorTable(ByteReader reader, int count)
    {
        palette = new int[count];
        for (int i = 0; i < count; i++)
        {
            int red = reader.ReadUInt8();
            int green = reader.ReadUInt8();
            int blue = reader.ReadUInt8();
            palette[i] = -16777216 | red << 16 | green << 8 | blue;
        }
    }
}
/// <summary>
/// Presents the concatenated payloads of a chain of GIF data sub-blocks as one forward-only byte
/// stream. Each sub-block is a length byte followed by that many bytes, and a zero length ends the
/// chain.
/// </summary>
internal sealed class GifImageDataStream : ReadonlyDataStreamBase
{
    [Borrowed]
    private ByteBuffer buffer;
    /// <summary>
    /// Set once the zero-length terminator is read. After that, no further bytes are taken from the
    /// source.
    /// </summary>
    private bool finished;
    [Borrowed]
    private BinaryStream source;
    public override bool CanSeek
    {
        get
        {
            return false;
        }
    }
    public override long Length
    {
        get
        {
            return 0L;
        }
    }
    public override FilePath Name
    {
        get
        {
            return source.SourcePath;
        }
    }
    /// <summary>
    /// The stream cannot seek. Setting Position succeeds only when the value equals the current
    /// source position, and any other value throws access denied.
    /// </summary>
    public override long Position
    {
        get
        {
            return source.StreamPosition;
        }
        set
        {
            if (Position == value)
            {
                return;
            }
            throw ArchiveIoException.ForAccessDenied("Image_File_Reader_Gif_ImageData.Position", Name);
        }
    }
    /// <summary>
    /// Copies at most the rest of the current sub-block. A caller wanting more must call again, and
    /// 0 means the terminator was reached.
    /// </summary>
    public override int ReadInto(ByteBuffer target)
    {
        if (!EnsureData())
        {
            return 0;
        }
        int count = MathUtil.Min(buffer.Remaining, target.Remaining);
        target.PutFromBuffer(buffer, count);
        return count;
    }
    public override int ReadByte()
    {
        if (!EnsureData())
        {
            return -1;
        }
        return buffer.ReadByte() & 255;
    }
    protected override void ReleaseResources()
    {
        if (buffer != null)
        {
            buffer.Dispose();
            buffer = null;
        }
        if (source != null)
        {
            source.Dispose();
            source = null;
        }
        base.ReleaseResources();
    }
    /// <summary>
    /// The buffer holds 256 bytes, enough for the largest sub-block of 255 bytes. Setting the limit
    /// to 0 makes the first read fetch a block.
    /// </summary>
    internal GifImageDataStream([Borrowed] BinaryStream source)
    {
        this.source = source;
        buffer = ByteBuffer.Allocate(256);
        buffer.Limit = 0;
    }
    /// <summary>
    /// Returns true while unread bytes remain. When the buffer is empty, it reads the next length
    /// byte and fills the buffer with exactly that many bytes, so the next call starts at a length
    /// byte again.
    /// </summary>
    private bool EnsureData()
    {
        if (finished)
        {
            return false;
        }
        if (buffer.HasRemaining)
        {
            return true;
        }
        int blockSize = source.ReadUInt8();
        if (blockSize == 0)
        {
            finished = true;
            return false;
        }
        buffer.SetWindow(0, blockSize);
        source.ReadAll(buffer);
        buffer.Flip();
        return true;
    }
}
/// <summary>
/// Expands GIF variable-width LZW codes into bytes, one at a time. Codes are read least-significant
/// bit first, starting at minimum code size + 1 bits. The width grows each time the next free table
/// slot reaches a power of two. The clear code resets the width and the table, and the end code, or
/// the end of the source, ends the stream.
/// </summary>
internal sealed class GifLzwStream : ReadonlyDataStreamBase
{
    /// <summary>
    /// Bits read from the source but not yet consumed, with the oldest bit lowest. bitCount says
    /// how many are valid.
    /// </summary>
    private int bitBuffer;
    private int bitCount;
    private readonly int clearCode;
    private readonly int endCode;
    /// <summary>
    /// Bytes of the current expanded string not yet returned. Its capacity of 2^maxBits covers the
    /// longest possible string.
    /// </summary>
    private Deque<sbyte> output;
    private int codeMask;
    private int codeSize;
    private readonly int initialCodeSize;
    /// <summary>
    /// When nextCode reaches this power of two, the code width grows by one bit.
    /// </summary>
    private int nextCodeLimit;
    private readonly int maxCode;
    private int nextCode;
    /// <summary>
    /// Each table entry is a previous code plus one suffix byte. Root codes have prefix -1, which
    /// ends the walk in ExpandCode.
    /// </summary>
    private int[] prefixes;
    private int previousCode;
    private sbyte[] suffixes;
    [Borrowed]
    private BinaryStream source;
    public override bool CanSeek
    {
        get
        {
            return false;
        }
    }
    public override long Length
    {
        get
        {
            return source.StreamLength;
        }
    }
    public override FilePath Name
    {
        get
        {
            return source.SourcePath;
        }
    }
    public override long Position
    {
        get
        {
            return source.StreamPosition;
        }
        set
        {
            if (Position == value)
            {
                return;
            }
            throw ArchiveIoException.ForAccessDenied("Image_File_Reader_Gif_Lzw.Position", Name);
        }
    }
    public override int ReadInto(ByteBuffer target)
    {
        int count = 0;
        int value;
        while (target.HasRemaining && (value = ReadByte()) >= 0)
        {
            target.PutByte((sbyte)value);
            count++;
        }
        return count;
    }
    /// <summary>
    /// Returns queued bytes first. When the queue is empty, it reads one code, queues its string,
    /// and adds a table entry made of the previous string plus the first byte of the current one.
    /// </summary>
    public override int ReadByte()
    {
        if (output.Count == 0)
        {
            int code;
            if ((code = ReadCode()) == endCode)
            {
                return -1;
            }
            int next;
            // After a clear code, the next code is a root, so its value is returned directly
            // without queuing or adding an entry.
            if (code == clearCode)
            {
                SetCodeSize(initialCodeSize);
                nextCode = endCode + 1;
                if ((code = ReadCode()) == endCode)
                {
                    return -1;
                }
                previousCode = next = code;
                return next;
            }
            if (nextCode > maxCode)
            {
                throw ArchiveIoException.ForInvalidFile("Image_File_Reader_Gif_Lzw.TryReadUInt8", Name, "corrupt LZW data stream", (string)null);
            }
            // The code is already in the table, so its string is queued. The new entry is the
            // previous string plus the first byte of this string.
            if (code < nextCode)
            {
                suffixes[nextCode] = ExpandCode(code);
                prefixes[nextCode] = previousCode;
            }
            else
            {
                // The code is the slot about to be defined. Its string is the previous string plus
                // that string's own first byte, so the output and the new entry are built from
                // previousCode.
                sbyte first = ExpandCode(previousCode);
                output.AddLast(first);
                suffixes[nextCode] = first;
                prefixes[nextCode] = previousCode;
            }
            previousCode = code;
            next = nextCode + 1;
            nextCode = next;
            // For example, with a minimum size of 8, entries start at 258 and the width is 9 bits.
            // When nextCode reaches 512, the width becomes 10. Growth stops at maxCode, so the
            // width never passes maxBits.
            if (next >= nextCodeLimit && nextCode <= maxCode)
            {
                SetCodeSize(codeSize + 1);
            }
        }
        if (output.Count <= 0)
        {
            return -1;
        }
        return output.RemoveFirst() & 255;
    }
    protected override void ReleaseResources()
    {
        if (source != null)
        {
            source.Dispose();
            source = null;
        }
        output = null;
        prefixes = null;
        suffixes = null;
        base.ReleaseResources();
    }
    /// <summary>
    /// With minimum size n, codes 0 to 2^n-1 are roots, 2^n is clear, and 2^n+1 is end. Table
    /// entries start at 2^n+2.
    /// </summary>
    internal GifLzwStream([Borrowed] BinaryStream source, int minCodeSize, int maxBits)
    {
        this.source = source;
        initialCodeSize = minCodeSize + 1;
        maxCode = (1 << maxBits) - 1;
        int rootCount = 1 << minCodeSize;
        int tableSize = 1 << maxBits;
        output = new Deque<sbyte>(tableSize);
        prefixes = new int[tableSize];
        suffixes = new sbyte[tableSize];
        for (int i = 0; i < rootCount; i++)
        {
            prefixes[i] = -1;
            suffixes[i] = (sbyte)i;
        }
        clearCode = rootCount;
        endCode = rootCount + 1;
        SetCodeSize(initialCodeSize);
        nextCode = endCode + 1;
        previousCode = -1;
    }
    private void SetCodeSize(int size)
    {
        codeSize = size;
        codeMask = (1 << codeSize) - 1;
        nextCodeLimit = 1 << size;
    }
    /// <summary>
    /// Pulls whole bytes into the bit buffer until codeSize bits are available, then takes the low
    /// codeSize bits. A short source yields the end code.
    /// </summary>
    private int ReadCode()
    {
        while (bitCount < codeSize)
        {
            int value;
            if ((value = source.ReadByte()) == -1)
            {
                return endCode;
            }
            bitBuffer |= value << bitCount;
            bitCount += 8;
        }
        int code = bitBuffer & codeMask;
        bitBuffer >>= codeSize;
        bitCount -= codeSize;
        return code;
    }
    /// <summary>
    /// Walks the prefix chain from the code back to its root, pushing each suffix to the front of
    /// the queue so the string comes out in order. Returns the root's byte, which is the string's
    /// first byte.
    /// </summary>
    private sbyte ExpandCode(int code)
    {
        sbyte first;
        do
        {
            output.AddFirst(first = suffixes[code]);
            code = prefixes[code];
        }
        while (code >= 0);
        return first;
    }
}
/// <summary>
/// Reads Radiance RGBE images. Each pixel is packed as exponent&lt;&lt;24 | blue&lt;&lt;16 |
/// green&lt;&lt;8 | red, and the raster is stored in the orientation given by the resolution line.
/// </summary>
internal sealed class HdrImageReader : ChannelNode
{
    private int[] pixels;
    /// <summary>
    /// Stored raster size. Its X and Y are swapped relative to the output size when the layout is
    /// transposed.
    /// </summary>
    private readonly Size2 rasterSize;
    [Borrowed]
    private BinaryStream stream;
    /// <summary>
    /// Maps (exponent &lt;&lt; 8 | mantissa) to a float, so Decode needs one lookup per channel.
    /// </summary>
    private float[] exponentTable;
    private readonly ErrorCode orientation;
    protected override void ReleaseResources()
    {
        if (stream != null)
        {
            stream.Dispose();
            stream = null;
        }
        pixels = null;
        exponentTable = null;
        base.ReleaseResources();
    }
    /// <summary>
    /// Decodes every scanline into pixels on the first call. It then fills the row, four ints per
    /// pixel, by mapping each output position back to its stored pixel through the orientation.
    /// </summary>
    protected override void ReadRows(int row, AudioChunk target)
    {
        int[] values;
        if (pixels == null)
        {
            pixels = new int[rasterSize.X * rasterSize.Y];
            for (int line = 0; line < rasterSize.Y; line++)
            {
                long start = stream.StreamPosition;
                int offset, length, channel, mask, shift, column, count, runValue;
                // A new-style run-length scanline starts with the bytes 2 2 and a non-negative
                // length word. Widths outside 8 to 32767, and any other start, are read as flat or
                // old-style pixels from the saved position.
                if (rasterSize.X >= 8 && rasterSize.X <= 32767 && stream.ReadInt16() == 514)
                {
                    short lengthWord = stream.ReadInt16();
                    length = lengthWord;
                    if (lengthWord >= 0)
                    {
                        if (length != rasterSize.X)
                        {
                            throw CreateError("Image_File_Reader_Hdr.DoReadScanline", "bad scanline data");
                        }
                        // New-style scanlines store each channel separately: red, green, blue,
                        // then exponent. Each channel is written into its own byte of the packed
                        // pixel.
                        for (channel = 0; channel < 4; channel++)
                        {
                            shift = channel * 8;
                            mask = 255 << shift;
                            offset = line * rasterSize.X;
                            column = 0;
                            while (column < length)
                            {
                                count = stream.ReadUInt8();
                                // A count above 128 is a run of (count & 127) copies of the next
                                // byte. A smaller count is followed by that many literal bytes.
                                // Either kind must fit within the scanline.
                                if (count > 128)
                                {
                                    count &= 127;
                                    runValue = stream.ReadUInt8() << shift;
                                    if (column + count <= length)
                                    {
                                        for (; count > 0; --count, ++column)
                                        {
                                            pixels[offset + column] &= ~mask;
                                            pixels[offset + column] |= runValue;
                                        }
                                        continue;
                                    }
                                    throw CreateError("Image_File_Reader_Hdr.DoReadScanline", "bad scanline data");
                                }
                                if (column + count <= length)
                                {
                                    while (count > 0)
                                    {
                                        pixels[offset + column] &= ~mask;
                                        pixels[offset + column] |= stream.ReadUInt8() << shift;
                                        --count;
                                        ++column;
                                    }
                                    continue;
                                }
                                throw CreateError("Image_File_Reader_Hdr.DoReadScanline", "bad scanline data");
                            }
                        }
                        continue;
                    }
                }
                // Rewinds over the probe bytes, which is why a non-seekable source is copied into
                // a seekable one.
                stream.StreamPosition = start;
                offset = line * rasterSize.X;
                int repeatShift = 0;
                int lastPixel = 0;
                int index = 0;
                while (index < rasterSize.X)
                {
                    int red = stream.ReadUInt8();
                    int green = stream.ReadUInt8();
                    int blue = stream.ReadUInt8();
                    int exponent = stream.ReadUInt8();
                    // A pixel of 1,1,1 repeats the last pixel exponent times. Each consecutive
                    // repeat marker shifts its count 8 bits higher, so markers with 2 and then 1
                    // repeat 2 + 256 times. Repeats stop at the end of the scanline.
                    if (red == 1 && green == 1 && blue == 1)
                    {
                        for (int repeat = exponent << repeatShift; repeat-- > 0;)
                        {
                            pixels[offset + index] = lastPixel;
                            if ((index = index + 1) >= rasterSize.X)
                            {
                                break;
                            }
                        }
                        repeatShift += 8;
                    }
                    else
                    {
                        pixels[offset + index] = lastPixel = exponent << 24 | blue << 16 | green << 8 | red;
                        index++;
                        repeatShift = 0;
                    }
                }
            }
        }
        values = target.Values;
        for (int i = 0; i < OutputWidth; i++)
        {
            Size2 source = ResolutionUtil.MapPixel(i, row, orientation, OutputWidth - 1, OutputHeight - 1);
            Vector32 color = Decode(pixels[source.Y * rasterSize.X + source.X]);
            values[i << 2] = ToFixed(color.X);
            values[i << 2 | 1] = ToFixed(color.Y);
            values[i << 2 | 2] = ToFixed(color.Z);
            values[i << 2 | 3] = AudioChunk.MaxChannel;
        }
    }
    /// <summary>
    /// Needs no action, because rows are looked up by index in the fully decoded raster.
    /// </summary>
    protected override void DiscardRows(int count)
    {
    }
    /// <summary>
    /// Reads the text header up to the first blank line, requires the Radiance marker line and a
    /// single FORMAT of 32-bit run-length RGBE, and then parses the resolution line into a size and
    /// orientation.
    /// </summary>
    internal HdrImageReader(IFlagged source, Axes axes) : base(axes)
    {
        try
        {
            stream = source.OpenStream();
            if (!stream.IsSeekable)
            {
                stream = ((BufferedByteStream)((ReadAheadStream2)stream).CopyToStore(true)).ToSeekableStream(65536, true);
            }
            stream.Order = ByteOrder.BigEndian;
            CharArrayBuilder text = new CharArrayBuilder(32);
            bool previousNewline = false;
            string[] lines;
            string format;
            int width, height;
            char ch;
            while (true)
            {
                ch = SingleByteEncoding.UsAscii.ToChar(stream.ReadUInt8());
                if (ch == '\n')
                {
                    if (previousNewline)
                    {
                        break;
                    }
                    previousNewline = true;
                }
                else
                {
                    previousNewline = false;
                }
                text.Append(ch, 1);
            }
            lines = StringUtil.SplitLines(text.ToString());
            if (lines.Length < 2 || "#?RADIANCE" != lines[0])
            {
                throw CreateError("Image_File_Reader_Hdr.Image_File_Reader_Hdr", "invalid header");
            }
            format = null;
            int i;
            string line;
            int equals;
            string key, value;
            for (i = 1; i < lines.Length; i++)
            {
                line = lines[i];
                if ((equals = line.IndexOf("=")) >= 0)
                {
                    key = line.Substring(0, equals);
                    value = line.Substring(equals + 1);
                    if ("FORMAT" == key)
                    {
                        // A second FORMAT line clears the format, which is then rejected as an
                        // invalid header.
                        if (format != null)
                        {
                            format = null;
                            break;
                        }
                        format = value;
                    }
                }
            }
            if (format == null)
            {
                throw CreateError("Image_File_Reader_Hdr.Image_File_Reader_Hdr", "invalid header");
            }
            if (format != "32-bit_rle_rgbe")
            {
                throw ArchiveIoException.ForUnsupported("Image_File_Reader_Hdr.Image_File_Reader_Hdr", SourcePath, "HDR", TextBuilder.Concat("FORMAT = ", format));
            }
            text.Clear();
            ErrorCode layout;
            string resolution;
            int xIndex, yIndex;
            Size2 size;
            char next;
            while (true)
            {
                next = SingleByteEncoding.UsAscii.ToChar(stream.ReadUInt8());
                if (next == '\n')
                {
                    break;
                }
                text.Append(next, 1);
            }
            resolution = text.ToString();
            xIndex = resolution.IndexOf("X");
            yIndex = resolution.IndexOf("Y");
            if (xIndex < 0 || yIndex < 0)
            {
                throw CreateError("Image_File_Reader_Hdr.Image_File_Reader_Hdr", "invalid resolution");
            }
            layout = ErrorCode.None;
            // On X, '+' means left to right and '-' adds a horizontal flip. On Y, '-' means top to
            // bottom and '+' adds a vertical flip.
            char sign = resolution[xIndex - 1];
            if (sign != '+')
            {
                if (sign == '-')
                {
                    layout = ResolutionUtil.Combine(layout, ErrorCode.FlipHorizontal);
                }
                else
                {
                    throw CreateError("Image_File_Reader_Hdr.Image_File_Reader_Hdr", "invalid resolution");
                }
            }
            sign = resolution[yIndex - 1];
            if (sign == '+')
            {
                layout = ResolutionUtil.Combine(layout, ErrorCode.FlipVertical);
            }
            else if (sign != '-')
            {
                throw CreateError("Image_File_Reader_Hdr.Image_File_Reader_Hdr", "invalid resolution");
            }
            try
            {
                // If X comes first, the stored rows run along Y, so the layout is transposed. For
                // "-Y 480 +X 640", Y comes first: width is parsed after X as 640, and height
                // between the axes as 480.
                if (xIndex < yIndex)
                {
                    layout = ResolutionUtil.Combine(layout, ErrorCode.Transpose);
                    width = (int)NumberParser.ParseInteger(resolution.Substring(yIndex + 2), NumberStyle.Decimal);
                    height = (int)NumberParser.ParseInteger(resolution.Substring(xIndex + 2, yIndex - xIndex - 4), NumberStyle.Decimal);
                }
                else
                {
                    width = (int)NumberParser.ParseInteger(resolution.Substring(xIndex + 2), NumberStyle.Decimal);
                    height = (int)NumberParser.ParseInteger(resolution.Substring(yIndex + 2, xIndex - yIndex - 4), NumberStyle.Decimal);
                }
            }
            catch (ParseException)
            {
                throw CreateError("Image_File_Reader_Hdr.Image_File_Reader_Hdr", "invalid resolution");
            }
            if (width <= 0 || height <= 0 || width > int.MaxValue / height)
            {
                throw CreateError("Image_File_Reader_Hdr.Image_File_Reader_Hdr", "invalid resolution");
            }
            if (ResolutionUtil.IsTransposed(layout))
            {
                size = new Size2(height, width);
            }
            else
            {
                size = new Size2(width, height);
            }
            orientation = layout;
            rasterSize = size;
            this.SetColorMapping(new ColorMapping(0.0, 1.0, 0.0, 1.6777215E+07), false);
            this.InitializeImage(width, height, RenderFlags2.Color | RenderFlags2.HighDynamicRange | RenderFlags2.FloatingPoint);
            if (!NeedsBuffer)
            {
                return;
            }
            exponentTable = new float[65536];
            for (int entry = 0; entry < exponentTable.Length; entry++)
            {
                int exponent = entry >> 8;
                int mantissa = entry & 255;
                // Value is mantissa × 2^(exponent−136), which is mantissa/256 × 2^(exponent−128).
                // For example, exponent 128 with mantissa 128 gives 0.5.
                exponentTable[entry] = (float)((double)mantissa * MathUtil.Pow(2.0, (double)(exponent - 136)));
            }
        }
        catch (System.Exception)
        {
            Dispose();
            throw;
        }
    }
    private ArchiveIoException CreateError(string location, string message)
    {
        return ArchiveIoException.ForInvalidFile(location, stream.SourcePath, "HDR", message);
    }
    [HotPath]
    private Vector32 Decode(int pixel)
    {
        return Decode(pixel >> 24 & 255, pixel >> 16 & 255, pixel >> 8 & 255, pixel & 255);
    }
    /// <summary>
    /// The parameter order matches the byte order of the packed pixel, from high to low.
    /// </summary>
    [HotPath]
    private Vector32 Decode(int exponent, int blue, int green, int red)
    {
        exponent <<= 8;
        return new Vector32(exponentTable[exponent | red], exponentTable[exponent | green], exponentTable[exponent | blue]);
    }
}
