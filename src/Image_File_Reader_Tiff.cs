/*
 * Reads a classic TIFF or BigTIFF image as a row-by-row pixel source, with optional GeoTIFF
 * georeferencing. The constructor parses the header and the first image file directory, checks
 * sizes and tags, and picks the sample layout, compression, predictor and value range. It then
 * builds one decoding stream per plane and horizontal chunk. ReadRows and DiscardRows walk the
 * image in row order, and GetChunkReader either seeks a decoder to a new strip or tile or resumes
 * it where it last stopped, so rows must be requested sequentially. GeoKeyDirectory holds the
 * GeoTIFF key table and its double and ASCII side arrays, and answers a HasKey lookup followed by
 * typed reads of the selected key.
 */
using System;

/// <summary>
/// Image_File_Reader for the Tagged Image File Format (TIFF).
/// </summary>
/// <remarks>
/// <para>
/// Specification: <c>https://www.itu.int/itudoc/itu-t/com16/tiff-fx/docs/tiff6.pdf</c>
/// </para>
/// <para>
/// In addition, the LZW and PackBits compression and extra samples tags are also supported.
/// </para>
/// <para>
/// The following common baseline extensions are supported:
/// </para>
/// <para>
/// - Tag sets <c>SMinSampleValue</c>/<c>SMaxSampleValue</c> and
/// <c>MinSampleValue</c>/<c>MaxSampleValue</c> (as floating point numbers).
/// </para>
/// <para>
/// - Tag set <c>GDALNoDataValue</c>.
/// </para>
/// <para>
/// - Horizontal prediction.
/// </para>
/// <para>
/// Further, GeoTiff tags are read.
/// </para>
/// <para>
/// Not supported:
/// </para>
/// <para>
/// - <c>SubFileType</c>/<c>NewSubFileType</c> tags are ignored.
/// </para>
/// <para>
/// - Streamed readings of strips/tiles are not supported and internally emulated by random-access reads.
/// </para>
/// </remarks>
internal sealed partial class TiffRasterReader : ChannelNode
{
    /// <summary>
    /// Set when the ExtraSamples tag holds exactly one entry with value 0. That sample is consumed
    /// and dropped for every pixel so that the decoders stay aligned. It is not counted in
    /// sampleCount.
    /// </summary>
    private readonly bool hasUnusedExtraSample;

    /// <summary>
    /// Array of image file offsets for chunks in index z = i + j*tw + z*tw*th.
    /// </summary>
    private long[] chunkOffsets;

    /// <summary>
    /// Number of separately stored planes. It is 1 for interleaved samples; otherwise it is the
    /// BitsPerSample entry count, capped at the channel count implied by fileTraits.
    /// </summary>
    private readonly int planeCount;

    /// <summary>
    /// Seekable stream that chunk offsets refer to. It is either the source itself or a buffered
    /// copy of it, and ReleaseResources disposes it.
    /// </summary>
    [Borrowed]
    private BinaryStream stream;

    /// <summary>
    /// One decoder per plane and horizontal chunk, at index tile + plane * chunkCount.X. Each
    /// decoder keeps its place between rows, and chunks further down reuse the same decoder after a
    /// seek.
    /// </summary>
    [Borrowed]
    private TiffStreamBase[] chunkReaders;

    /// <summary>
    /// Number of chunks across (X) and down (Y), each rounded up so that partial chunks at the
    /// right and bottom edges count.
    /// </summary>
    private readonly Size2 chunkCount;
    /// <summary>
    /// Rows per strip or tile. GetChunkReader seeks whenever a row index is a multiple of this
    /// value.
    /// </summary>
    private readonly int chunkHeight;
    /// <summary>
    /// Tile width, or the full image width for strip layouts, so that strips form a single chunk
    /// column.
    /// </summary>
    private readonly int chunkWidth;

    /// <summary>
    ///  Release unmanaged resources.
    /// </summary>
    protected override void ReleaseResources()
    {
        // The decoders are disposed before the stream they were built from. Nulling each field
        // lets repeated calls skip the disposals.
        if (chunkReaders != null)
        {
            DisposableHelper<TiffStreamBase>.DisposeArray(chunkReaders);
            chunkReaders = null;
        }
        if (stream != null)
        {
            stream.Dispose();
            stream = null;
        }
        chunkOffsets = null;

        base.ReleaseResources();
    }

    /// <summary>
    /// Actual image data read implementation.
    /// </summary>
    /// <param name="row">Row number.</param>
    /// <param name="chunk">Pixel interleave array.</param>
    protected override void ReadRows(int row, AudioChunk chunk)
    {
        // Four ints per column: red at column << 2, green at | 1, blue at | 2 and alpha at | 3.
        // For example, column 5 uses indices 20 to 23.
        int[] pixels = chunk.Values;
        // One pass per horizontal chunk. With strips, chunkWidth equals PixelWidth, so the loop
        // runs once.
        for (int start = 0; start < PixelWidth; start += chunkWidth)
        {
            // end is clamped to the image width, while padding counts the columns that a
            // right-edge tile still stores past the image. For width 100 and tile width 64, the
            // second pass has start 64, end 100, padding 28.
            int end = MathUtil.Min(PixelWidth, start + chunkWidth);
            int padding = start + chunkWidth - end;
            int tile = start / chunkWidth;
            TiffStreamBase reader;

            /* Read samples for one tile. */
            int plane = 0;
            // Planar layout: the run of columns is read from each plane's own decoder in turn,
            // with color first, then alpha, then the extra sample.
            if (planeCount > 1)
            {
                if ((fileTraits & RenderFlags2.Gray) != 0)
                {
                    // aaaa
                    reader = this.GetChunkReader(row, plane++, tile);
                    for (int column = start; column < end; column++)
                    {
                        // A single gray sample is copied into the red, green and blue slots.
                        pixels[column << 2] = pixels[(column << 2) | 1] = pixels[(column << 2) | 2] = this.ReadColorSample(reader);
                    }

                    // Padding samples are consumed so that the decoder starts the next row of this
                    // tile at its first column.
                    for (int skip = 0; skip < padding; skip++)
                    {
                        SkipSample(reader);
                    }

                    // Saves the decoder's place so that the next GetChunkReader call for this
                    // plane and tile resumes here through RestorePosition.
                    reader.MarkPosition();
                }
                else
                {
                    // rrrr
                    reader = this.GetChunkReader(row, plane++, tile);
                    for (int column = start; column < end; column++)
                    {
                        // Only the red slot is written here; the green and blue planes below fill
                        // the other two slots of the same columns.
                        pixels[column << 2] = this.ReadColorSample(reader);
                    }

                    for (int skip = 0; skip < padding; skip++)
                    {
                        SkipSample(reader);
                    }

                    reader.MarkPosition();

                    // gggg
                    reader = this.GetChunkReader(row, plane++, tile);
                    for (int column = start; column < end; column++)
                    {
                        pixels[(column << 2) | 1] = this.ReadColorSample(reader);
                    }

                    for (int skip = 0; skip < padding; skip++)
                    {
                        SkipSample(reader);
                    }

                    reader.MarkPosition();

                    // bbbb
                    reader = this.GetChunkReader(row, plane++, tile);
                    for (int column = start; column < end; column++)
                    {
                        pixels[(column << 2) | 2] = this.ReadColorSample(reader);
                    }

                    for (int skip = 0; skip < padding; skip++)
                    {
                        SkipSample(reader);
                    }

                    reader.MarkPosition();
                }

                // The alpha plane, when present, comes right after the color planes, so plane has
                // already been advanced past them.
                if ((fileTraits & RenderFlags2.Alpha) != 0)
                {
                    // tttt
                    reader = this.GetChunkReader(row, plane++, tile);
                    for (int column = start; column < end; column++)
                    {
                        pixels[(column << 2) | 3] = ReadAlphaSample(reader);
                    }

                    for (int skip = 0; skip < padding; skip++)
                    {
                        SkipSample(reader);
                    }

                    reader.MarkPosition();
                }
                else
                {
                    for (int column = start; column < end; column++)
                    {
                        // Without an alpha channel every pixel gets the maximum channel value,
                        // which makes it fully opaque.
                        pixels[(column << 2) | 3] = AudioChunk.MaxChannel;
                    }
                }

                // The unused extra plane is read only to keep its decoder in step with the other
                // planes. Its values are discarded.
                if (hasUnusedExtraSample)
                {
                    // xxxx
                    reader = this.GetChunkReader(row, plane, tile);
                    for (int column = start; column < end; column++)
                    {
                        SkipSample(reader);
                    }

                    for (int skip = 0; skip < padding; skip++)
                    {
                        // Skip the unused part of a full tile.
                        SkipSample(reader);
                    }

                    reader.MarkPosition();
                }

                // This check runs only after every plane has written into the columns, so it sees
                // the assembled pixel.
                for (int column = start; column < end; column++)
                {
                    if (chunk.IsEmpty(column))
                    {
                        chunk.Clear(column);
                    }
                }
            }
            else
            {
                // Interleaved layout: one decoder per chunk. Each pixel's samples follow one
                // another as color, then optional alpha, then optional unused extra sample.
                reader = this.GetChunkReader(row, plane, tile);

                /* Pixel loop. */
                for (int column = start; column < end; column++)
                {
                    int red, green, blue, alpha;
                    if ((fileTraits & RenderFlags2.Gray) != 0)
                    {
                        red = this.ReadColorSample(reader);
                        blue = green = alpha = red;
                    }
                    else
                    {
                        // RGB pixels store three consecutive color samples.
                        red = this.ReadColorSample(reader);
                        green = this.ReadColorSample(reader);
                        blue = this.ReadColorSample(reader);
                    }

                    if ((fileTraits & RenderFlags2.Alpha) != 0)
                    {
                        // ReadAlphaSample and ReadColorSample are separate calls, so alpha can be
                        // scaled differently from color.
                        alpha = ReadAlphaSample(reader);
                    }
                    else
                    {
                        alpha = AudioChunk.MaxChannel;
                    }

                    if (hasUnusedExtraSample)
                    {
                        // The extra sample must still be consumed; otherwise every later pixel in
                        // the chunk would be shifted by one sample.
                        SkipSample(reader);
                    }

                    // Any negative sample result makes the whole pixel invalid, and it is cleared
                    // instead of being set.
                    if (red < 0 || green < 0 || blue < 0 || alpha < 0)
                    {
                        // Remember all invalid rows.
                        chunk.Clear(column);
                    }
                    else
                    {
                        chunk.SetPixel(column, red, green, blue, alpha);
                    }
                }

                /* Row loop. */
                for (int skip = 0; skip < padding; skip++)
                {
                    // Skip the unused part of a full tile.
                    SkipSample(reader);
                }

                // Saves this decoder's place for the next row of the same chunk.
                reader.MarkPosition();
            }
        }
    }

    /// <summary>
    /// Actual image data read to dump implementation.
    /// </summary>
    /// <param name="rowCount">Number of rows to skip.</param>
    protected override void DiscardRows(int rowCount)
    {
        // Moves every decoder past rowCount rows without storing pixels. Row numbers continue from
        // this.Channels so that GetChunkReader seeks at the same chunk boundaries that ReadRows
        // would use.
        for (int index = 0; index < rowCount; index++)
        {
            int row = this.Channels + index;
            for (int start = 0; start < PixelWidth; start += chunkWidth)
            {
                // end is not clamped here: a full chunkWidth of samples is skipped per plane,
                // which also covers the right-edge padding that ReadRows skips separately.
                int end = start + chunkWidth;
                int tile = start / chunkWidth;

                // Read samples for one tile.
                TiffStreamBase reader;
                int plane = 0;
                // The planar branch mirrors ReadRows plane by plane, so that each decoder ends at
                // the same position a full read would leave it.
                if (planeCount > 1)
                {
                    if ((fileTraits & RenderFlags2.Gray) != 0)
                    {
                        // aaaa
                        reader = this.GetChunkReader(row, plane++, tile);
                        for (int column = start; column < end; column++)
                        {
                            SkipSample(reader);
                        }

                        reader.MarkPosition();
                    }
                    else
                    {
                        // rrrr
                        reader = this.GetChunkReader(row, plane++, tile);
                        for (int column = start; column < end; column++)
                        {
                            SkipSample(reader);
                        }

                        reader.MarkPosition();

                        // gggg
                        reader = this.GetChunkReader(row, plane++, tile);
                        for (int column = start; column < end; column++)
                        {
                            SkipSample(reader);
                        }

                        reader.MarkPosition();

                        // bbbb
                        reader = this.GetChunkReader(row, plane++, tile);
                        for (int column = start; column < end; column++)
                        {
                            SkipSample(reader);
                        }

                        reader.MarkPosition();
                    }

                    if ((fileTraits & RenderFlags2.Alpha) != 0)
                    {
                        // tttt
                        reader = this.GetChunkReader(row, plane++, tile);
                        for (int column = start; column < end; column++)
                        {
                            SkipSample(reader);
                        }

                        reader.MarkPosition();
                    }

                    if (hasUnusedExtraSample)
                    {
                        // xxxx
                        reader = this.GetChunkReader(row, plane, tile);
                        for (int column = start; column < end; column++)
                        {
                            SkipSample(reader);
                        }

                        reader.MarkPosition();
                    }
                }
                else
                {
                    // Interleaved branch: per pixel, the number of skipped samples matches what
                    // ReadRows reads, giving 1 or 3 color samples plus optional alpha and extra.
                    reader = this.GetChunkReader(row, plane, tile);

                    /* Pixel loop. */
                    for (int column = start; column < end; column++)
                    {
                        if ((fileTraits & RenderFlags2.Gray) != 0)
                        {
                            SkipSample(reader);
                        }
                        else
                        {
                            // Three skips, one each for red, green and blue.
                            SkipSample(reader);
                            SkipSample(reader);
                            SkipSample(reader);
                        }

                        if ((fileTraits & RenderFlags2.Alpha) != 0)
                        {
                            SkipSample(reader);
                        }

                        if (hasUnusedExtraSample)
                        {
                            SkipSample(reader);
                        }
                    }

                    // Without this mark, the next GetChunkReader call would restore a stale
                    // position for this chunk.
                    reader.MarkPosition();
                }
            }
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TiffRasterReader"/> class.
    /// Create image file from file.
    /// </summary>
    /// <param name="axes">Axes.</param>
    /// <param name="source">Image file.</param>
    internal TiffRasterReader(Axes axes, [Borrowed] BinaryStream source) : base(axes)
    {
        // Any failure during construction disposes whatever was already created, such as the
        // buffered stream, and then rethrows the original exception.
        try
        {
            this.SourceFormat = ImageDefaults.Tiff;
            this.SourcePath = source.ajng;

            TiffIfdReader ticCollectionInstance;
            int bitsPerSample;
            int sampleFormat;
            int sampleCount;
            bool lzw;
            bool packBits;
            bool predictor;
            // Sentinels meaning that no range tag was found. They are tested after parsing to
            // decide whether SetLookup is called.
            double minimum = double.MaxValue;
            double maximum = double.MinValue;

            /* Read the header. */
            Diagnostics.SelectPart("TIFF", null);

            try
            {
                // AAAARGH! Inhibits streamed reads.
                if (source.CanSeek)
                {
                    // Chunks are reached by absolute offsets, so random access is required. A
                    // non-seekable source has its whole content copied into a buffered store, read
                    // through a 65536-byte buffer.
                    this.stream = source;
                }
                else
                {
                    this.stream = ((BufferedByteStream)((ReadAheadStream2)source).CopyToStore(true)).GetBufferedStream(65536, true);
                }

                /* Read header to check byte order. */
                short marker = this.stream.ReadInt16();

                // The two-byte mark selects little-endian or big-endian for every multi-byte value
                // read afterwards.
                switch (marker)
                {
                    case 0x4949:
                        this.stream.Endianness = ByteOrder.LittleEndian;
                        break;
                    case 0x4D4D:
                        this.stream.Endianness = ByteOrder.BigEndian;
                        break;
                    default:
                        throw ErrorFactory.InvalidFormat("Image_File_Reader_Tiff.Image_File_Reader_Tiff", "TIFF", this.stream, "byte order");
                }

                /* Read TIFF magic number. */
                marker = this.stream.ReadInt16();
                bool bigTiff;

                // Magic 42 marks classic TIFF. Magic 43 marks BigTIFF, whose header continues with
                // the offset size 8 and a zero word; any other pair is rejected.
                switch (marker)
                {
                    case 42:
                        bigTiff = false;
                        break;
                    case 43:
                        bigTiff = true;
                        if (this.stream.ReadInt16() != 8 || this.stream.ReadInt16() != 0)
                        {
                            throw ErrorFactory.InvalidFormat("Image_File_Reader_Tiff.Image_File_Reader_Tiff", "TIFF", this.stream, "43");
                        }
                        break;
                    default:
                        throw ErrorFactory.InvalidFormat("Image_File_Reader_Tiff.Image_File_Reader_Tiff", "TIFF", this.stream, "42");
                }

                long firstIfdOffset;

                /* Read first IFD offset. */
                if (bigTiff)
                {
                    // BigTIFF stores the first directory offset in 64 bits.
                    firstIfdOffset = this.stream.ReadInt64();
                }
                else
                {
                    // Classic TIFF stores the offset as an unsigned 32-bit value, widened to long.
                    firstIfdOffset = this.stream.ReadUInt32();
                }

                // Only this first directory is parsed; the image width, height and all later tags
                // come from it.
                this.stream.Position = firstIfdOffset;

                /* Read the image file directory (IFD). */
                ticCollectionInstance = new TiffIfdReader(this.stream, bigTiff);

                /* Decode and set basic TIFF tags. */
                int width = (int)ticCollectionInstance.RequireField(256).ReadSingleLong();
                // The casts to int and the check below reject zero or negative sizes, including
                // large values that wrap when cast.
                int height = (int)ticCollectionInstance.RequireField(257).ReadSingleLong();
                if (width <= 0 || height <= 0)
                {
                    throw ErrorFactory.InvalidFormat("Image_File_Reader_Tiff.Image_File_Reader_Tiff", "TIFF", this.stream, TextBuilder.CreateEncoder("image size: # x #").Append(width, NumberStyle.Default).Render(height, NumberStyle.Default));
                }

                // There is one BitsPerSample entry per sample. Unusual or mixed depths only
                // produce warnings, and the first entry decides how every sample is read.
                long[] bitDepths = ticCollectionInstance.RequireField(258).ReadLongs();
                for (int i = 0; i < bitDepths.Length; i++)
                {
                    if (bitDepths[i] != 8 && bitDepths[i] != 16 && bitDepths[i] != 32)
                    {
                        Diagnostics.Warn(ConfigMessageFactory.FromMessage(TextBuilder.CreateParser("sample bit depth #").Render(bitDepths[i], NumberStyle.Default), ConfigMessageKind.Warning));
                    }

                    if (i > 0 && bitDepths[i] != bitDepths[0])
                    {
                        Diagnostics.Warn(ChannelNode.UnsupportedFeature("non-uniform sample bit depth"));
                    }
                }

                bitsPerSample = (int)bitDepths[0];

                // Values 0 and 1 take the gray path and 2 the RGB path below. Any other value only
                // warns and is then also treated as gray.
                int photometric = (int)ticCollectionInstance.RequireField(262).ReadSingleLong();
                if (photometric == 3)
                {
                    Diagnostics.Warn(ChannelNode.UnsupportedFeature("palette color"));
                }

                if (photometric == 4)
                {
                    Diagnostics.Warn(ChannelNode.UnsupportedFeature("transparency mask"));
                }

                if (photometric != 0 && photometric != 1 && photometric != 2)
                {
                    Diagnostics.Warn(ChannelNode.UnsupportedFeature(TextBuilder.CreateParser("photometric interpretation #").Render(photometric, NumberStyle.Default)));
                }

                /* Decode and set advanced raster tags. */
                bool hasAlpha = false;
                long[] extraSamples;
                // Only a single extra sample is handled: value 0 marks it as unused, and any other
                // value makes it alpha. With more entries, the code warns and counts none of them.
                if (ticCollectionInstance.TryFindField(338))
                {
                    extraSamples = ticCollectionInstance.ReadLongs();
                    if (extraSamples.Length == 1)
                    {
                        // Check alpha channel and set it.
                        if (extraSamples[0] == 0)
                        {
                            this.hasUnusedExtraSample = true;
                        }
                        else
                        {
                            hasAlpha = true;
                        }
                    }
                    else
                    {
                        Diagnostics.Warn(ChannelNode.UnsupportedFeature("more than one extra sample"));
                    }
                }

                // Calculate sample count.
                this.fileTraits = RenderFlags2.None;
                // Counts samples per pixel for color and alpha only. The count is multiplied later
                // by bytes per sample, so RGBA at 16 bits gives 4 × 2 = 8.
                sampleCount = 0;
                if (photometric == 2)
                {
                    sampleCount += 3;
                    this.fileTraits |= RenderFlags2.Rgb;
                }
                else
                {
                    sampleCount++;
                    this.fileTraits |= RenderFlags2.Gray;
                }

                if (hasAlpha)
                {
                    sampleCount++;
                    this.fileTraits |= RenderFlags2.Alpha;
                }

                // Create raster.
                this.SetSize(width, height, RenderFlags2.None);

                /* Check data compression and set filter chain. */
                if (ticCollectionInstance.TryFindField(259))
                {
                    // Compression code 1 means uncompressed, 5 means LZW and 32773 means PackBits.
                    // Unknown codes warn and leave both flags false, so the raw passthrough
                    // decoder is used.
                    int compression = (int)ticCollectionInstance.ReadSingleLong();
                    lzw = false;
                    packBits = false;
                    switch (compression)
                    {
                        case 1:
                            break;
                        case 5:
                            lzw = true;
                            break;
                        case 32773:
                            packBits = true;
                            break;
                        default:
                            Diagnostics.Warn(ChannelNode.UnsupportedFeature(TextBuilder.CreateParser("compression type #").Render(compression, NumberStyle.Default)));
                            break;
                    }
                }
                else
                {
                    lzw = false;
                    packBits = false;
                }

                /* Check horizontal differencing. */
                if (ticCollectionInstance.TryFindField(317))
                {
                    // Predictor 2 enables horizontal differencing. Unknown values warn and behave
                    // like 1, meaning no prediction.
                    int predictorValue = (int)ticCollectionInstance.ReadSingleLong();

                    switch (predictorValue)
                    {
                        case 1:
                            predictor = false;
                            break;
                        case 2:
                            predictor = true;
                            break;
                        default:
                            Diagnostics.Warn(ChannelNode.UnsupportedFeature(TextBuilder.CreateParser("predictor #").Render(predictorValue, NumberStyle.Default)));
                            predictor = false;
                            break;
                    }
                }
                else
                {
                    predictor = false;
                }

                /* Planar configuration of samples. */
                int planes = 1;
                // Separate planes are used only when PlanarConfiguration is 2 and BitsPerSample
                // lists more than one entry. Otherwise the data is read as interleaved.
                if (ticCollectionInstance.TryFindField(284))
                {
                    if (ticCollectionInstance.ReadSingleLong() == 2)
                    {
                        if (bitDepths.Length > 1)
                        {
                            planes = bitDepths.Length;
                        }
                    }
                }

                /* Decode data segment offset tags. */
                this.planeCount = MathUtil.Min(planes, ErrorFactory.ChannelCount(this.fileTraits));
                int tileWidth, tileHeight;
                // When tile offsets are present the layout is tiled, and the tile width and height
                // tags are required. Otherwise it is stripped: strip offsets plus rows per strip,
                // with each strip spanning the full width. For example, height 1000 with 64 rows
                // per strip gives 16 chunk rows.
                if (ticCollectionInstance.TryFindField(324))
                {
                    this.chunkOffsets = ticCollectionInstance.ReadLongs();
                    tileWidth = (int)ticCollectionInstance.RequireField(322).ReadSingleLong();
                    tileHeight = (int)ticCollectionInstance.RequireField(323).ReadSingleLong();
                    this.chunkCount = new Size2(MathUtil.CeilDiv(width, tileWidth), MathUtil.CeilDiv(height, tileHeight));
                }
                else
                {
                    this.chunkOffsets = ticCollectionInstance.RequireField(273).ReadLongs();
                    tileWidth = width;
                    tileHeight = (int)ticCollectionInstance.RequireField(278).ReadSingleLong();
                    this.chunkCount = new Size2(MathUtil.CeilDiv(width, tileWidth), MathUtil.CeilDiv(height, tileHeight));
                }

                this.chunkWidth = tileWidth;
                this.chunkHeight = tileHeight;

                // The offset table must cover every plane × chunk row × chunk column. Extra
                // entries are tolerated, but too few entries would make GetChunkReader index past
                // the array.
                if (this.planeCount * this.chunkCount.X * this.chunkCount.Y > this.chunkOffsets.Length)
                {
                    throw ErrorFactory.InvalidFormat("Image_File_Reader_Tiff.Image_File_Reader_Tiff", "TIFF", this.stream, "invalid tile/row offsets");
                }

                /* Decode data sample format tag. */
                if (ticCollectionInstance.TryFindField(339))
                {
                    // Only the first format entry is used; differing entries only warn. Format 4
                    // is read as unsigned integer, like format 1.
                    long[] formats = ticCollectionInstance.ReadLongs();
                    for (int k = 1; k < formats.Length; k++)
                    {
                        if (formats[k] != formats[0])
                        {
                            Diagnostics.Warn(ChannelNode.UnsupportedFeature("non-uniform sample data format"));
                        }
                    }
                    sampleFormat = (int)formats[0];

                    /* Map sample format 4 to unsigned integer. */
                    if (sampleFormat == 4)
                    {
                        sampleFormat = 1;
                    }
                }
                else
                {
                    sampleFormat = 1;
                }

                /* Check sample type expectations. */
                if (sampleFormat < 1 || sampleFormat > 4)
                {
                    throw ErrorFactory.InvalidFormat("Image_File_Reader_Tiff.Image_File_Reader_Tiff", "TIFF", this.stream, TextBuilder.CreateParser("sample format: ").Render(sampleFormat, NumberStyle.Default));
                }

                // These combinations only warn; reading still proceeds with the chosen sample
                // mode.
                if (sampleFormat != 3 && bitsPerSample == 32)
                {
                    Diagnostics.Warn(ChannelNode.UnsupportedFeature("32-bit integer samples"));
                }

                if (sampleFormat == 3 && bitsPerSample != 32)
                {
                    Diagnostics.Warn(ChannelNode.UnsupportedFeature("non 32-bit floating point samples"));
                }

                /* Decode sample value range. */

                // First check the SMin/SMax tags in order to have something as fallback.
                if (ticCollectionInstance.TryFindField(340) || ticCollectionInstance.TryFindField(280))
                {
                    // The || short-circuits, so the first tag found (SMinSampleValue 340 before
                    // MinSampleValue 280) is the one ReadDoubles reads. The lowest of its first
                    // channel-count values becomes the minimum.
                    double[] values = ticCollectionInstance.ReadDoubles();
                    for (int count = MathUtil.Min(ErrorFactory.ChannelCount(this.fileTraits), values.Length), k = 0; k < count; k++)
                    {
                        minimum = MathUtil.Min(minimum, values[k]);
                    }
                }

                if (ticCollectionInstance.TryFindField(341) || ticCollectionInstance.TryFindField(281))
                {
                    // Same pattern for the maximum: SMaxSampleValue 341 is preferred over
                    // MaxSampleValue 281, and the largest per-channel value is kept.
                    double[] values = ticCollectionInstance.ReadDoubles();
                    for (int count = MathUtil.Min(ErrorFactory.ChannelCount(fileTraits), values.Length), k = 0; k < count; k++)
                    {
                        maximum = MathUtil.Max(maximum, values[k]);
                    }
                }

                /* Special check: gamma correction. */
                if (ticCollectionInstance.TryFindField(40961))
                {
                    // Tag 40961 is the EXIF color space tag; value 1 is its sRGB code, which here
                    // selects the gamma setting.
                    if (ticCollectionInstance.ReadSingleLong() == 1)
                    {
                        this.SetGamma(-2.2);
                    }
                }

                /* Special check: no-data value. */
                if (ticCollectionInstance.TryFindField(42113))
                {
                    // Empty text is ignored. Unparsable text becomes NaN and, like an infinite
                    // value, fails the finiteness check and is reported instead of being applied.
                    string noDataText = ticCollectionInstance.ReadFirstString();
                    if (!StringUtil.IsEmptyText(noDataText))
                    {
                        double noDataValue;
                        try
                        {
                            noDataValue = NumberParser.ParseDouble(noDataText);
                        }
                        catch (ParseException)
                        {
                            noDataValue = MathUtil.NaN;
                        }

                        if (MathUtil.IsFinite(noDataValue))
                        {
                            this.SetNoData(noDataValue);
                        }
                        else
                        {
                            Diagnostics.Warn(ConfigMessageFactory.FromMessage(new TextLogBuilder("Invalid no-data value: '#'").Render(noDataText, null), ConfigMessageKind.Error));
                        }
                    }
                }
            }
            finally
            {
                // Closes the TIFF diagnostics section on both success and failure.
                Diagnostics.Leave();
            }

            /* Find anything geo-location related. */
            if (this.ReadsInOrder)
            {
                // Georeferencing is read only when ReadsInOrder is set, and it runs in its own
                // diagnostics section.
                Diagnostics.SelectPart("GeoTIFF", null);

                try
                {
                    this.Georef = this.ReadGeoReference(ticCollectionInstance, new GeoKeyDirectory(ticCollectionInstance));
                }
                finally
                {
                    Diagnostics.Leave();
                }
            }

            /* Note: If the TIFF file does not have a range tag, we cannot further normalize the data. */
            if (bitsPerSample == 8)
            {
                // The sample mode encodes width and signedness: 1 or -1 for 8 bits, 2 or -2 for 16
                // bits, where the positive value means unsigned format 1. Every other depth gets
                // 0.
                if (sampleFormat == 1)
                {
                    this.SetSampleMode(1);
                }
                else
                {
                    this.SetSampleMode(-1);
                }
            }
            else if (bitsPerSample == 16)
            {
                // sampleCount becomes bytes per pixel. For example, RGB at 16 bits gives 3 × 2 =
                // 6.
                sampleCount *= 2;
                if (sampleFormat == 1)
                {
                    this.SetSampleMode(2);
                }
                else
                {
                    this.SetSampleMode(-2);
                }
            }
            else
            {
                // Any depth other than 8 or 16 is treated as 4 bytes per sample.
                sampleCount *= 4;
                this.SetSampleMode(0);
            }

            /* Set proper sample value range. */
            if (minimum != double.MaxValue || maximum != double.MinValue)
            {
                // When only one bound was found in the tags, the other comes from the current
                // Encoding's range. For example, with only a maximum of 4095, the minimum becomes
                // the smaller of mapping.Minimum and mapping.Maximum.
                ColorMapping mapping = this.Encoding;

                if (minimum == double.MaxValue)
                {
                    minimum = MathUtil.Min(mapping.Minimum, mapping.Maximum);
                }

                if (maximum == double.MinValue)
                {
                    maximum = MathUtil.Max(mapping.Minimum, mapping.Maximum);
                }

                this.SetLookup(Interval.Create(minimum, maximum));
            }

            /* Create the chunk readers. */
            if (!this.NeedsBuffer)
            {
                // Without NeedsBuffer, no chunk readers are created and the constructor ends here.
                return;
            }

            // Readers exist only for one chunk row's worth of chunks (planes × chunk columns).
            // Lower chunk rows reuse them after GetChunkReader seeks and resets.
            this.chunkReaders = new TiffStreamBase[this.planeCount * this.chunkCount.X];
            for (int index = 0; index < this.chunkReaders.Length; index++)
            {
                /* Create the base reader. */
                TiffStreamBase reader;
                // PackBits is tested first, although the compression switch sets at most one of
                // the two flags.
                if (packBits)
                {
                    reader = new TiffPackBitsStream(this.stream.ToDataStream());
                }
                else if (lzw)
                {
                    reader = new TiffLzwStream(this.stream.ToDataStream());
                }
                else
                {
                    reader = new TiffPassthroughStream(this.stream.ToDataStream());
                }

                /* Add a horizontal difference decoding filter. */
                if (predictor)
                {
                    // The predictor stride is in samples: 1 for planar data, otherwise samples per
                    // pixel. For RGB at 16 bits, sampleCount is 6 bytes, so 6 × 8 / 16 = 3, plus 1
                    // when the unused extra sample is present.
                    reader = new TiffPredictorStream(reader, this.planeCount > 1 ? 1 : sampleCount * 8 / bitsPerSample + (this.hasUnusedExtraSample ? 1 : 0));
                }

                this.chunkReaders[index] = reader;
            }
        }
        catch (System.Exception)
        {
            // Releases the stream and readers created so far before the exception propagates.
            Dispose();

            throw;
        }
    }

    /// <summary>
    /// Read a key value as an EPSG object reference.
    /// </summary>
    /// <param name="keys">GeoTIFF tags intepreter.</param>
    /// <param name="kind">Kind of the referenced object.</param>
    /// <returns>The reference or <c>null</c> if user defined.</returns>
    private static GeoObjectRef ReadEpsgReference(GeoKeyDirectory keys, TokenKind kind)
    {
        int code;
        // Code 32767 is GeoTIFF's user-defined value, so no registry reference is made and null is
        // returned.
        if ((code = keys.ReadIntValue()) == 32767)
        {
            return null;
        }

        return new GeoObjectRef(kind, code, Authority.Epsg);
    }

    /// <summary>
    /// Returns the reader for a tile of a plane, positioned for the row.
    /// </summary>
    /// <param name="row">Row index.</param>
    /// <param name="plane">Plane index.</param>
    /// <param name="tile">Tile index.</param>
    private TiffStreamBase GetChunkReader(int row, int plane, int tile)
    {
        // Decoders are shared across chunk rows, so the index uses only the tile column and plane.
        TiffStreamBase reader = this.chunkReaders[tile + (plane * chunkCount.X)];
        // At the first row of a chunk the stream is moved to that chunk's offset and the decoder
        // is reset. The offset index is ((plane × Y) + chunkRow) × X + tile. With X = 3, Y = 4,
        // plane 1, row 128 and chunkHeight 64, that gives ((4 + 2) × 3) + tile.
        if (row % chunkHeight == 0)
        {
            /* Seek. */
            int chunkRow = row / chunkHeight;

            this.stream.Position = this.chunkOffsets[((plane * chunkCount.Y) + chunkRow) * chunkCount.X + tile];
            reader.Reset();
        }

        /* Read. */
        reader.RestorePosition();
        return reader;
    }

    /// <summary>
    /// Load GeoTIFF tags and decode to Codex model space.
    /// </summary>
    /// <param name="ifd">IFD loader.</param>
    /// <param name="keys">GeoTIFF tags intepreter.</param>
    /// <returns>The geo-referenced raster or <c>null</c>.</returns>
    private Raster ReadGeoReference(TiffIfdReader ifd, GeoKeyDirectory keys)
    {
        // Angular units default to degrees and linear units to metres. Unit keys below overwrite
        // these locals before the projection parameters that use them are read.
        CrsBuilder builder = new CrsBuilder(GeoRegistry.Current);

        IOrigin transform;
        UnitOfMeasure azimuthUnit;
        UnitOfMeasure angularUnit = UnitOfMeasure.Degree;
        azimuthUnit = UnitOfMeasure.Degree;
        UnitOfMeasure linearUnit = UnitOfMeasure.Metre;

        string citationName = null;

        // Try to create a raster transform.
        transform = ReadRasterTransform(ifd);

        // Decode basic tags.
        //
        // PixelIsArea |PixelIsPoint
        if (keys.HasKey(1025))
        {
            // 1 selects pixel-is-area and 2 selects pixel-is-point; any other value leaves
            // coverage unchanged.
            switch (keys.ReadIntValue())
            {
                case 1:
                    this.SetCoverage(Visibility.PixelIsArea);
                    break;
                case 2:
                    this.SetCoverage(Visibility.PixelIsPoint);
                    break;
            }
        }

        // The citation text is passed to the resulting Raster as its name.
        if (keys.HasKey(1026))
        {
            citationName = keys.ReadStringValue();
        }

        /* Decode information from semantic sections. The ordering is interesting, since we need to go sequentially,
         * the geographic coordinate system is referenced in several sections, and the semantic sections overlap. */

        if (keys.HasKey(2048))
        {
            // Each HasKey call selects a key, and the following read uses that selection, so a
            // lookup and its read must stay paired.
            builder.GeographicCrsRef = ReadEpsgReference(keys, TokenKind.CoordinateSystem);
        }

        if (keys.HasKey(2049))
        {
            builder.GeographicCrsName = keys.ReadStringValue();
        }

        if (keys.HasKey(2050))
        {
            builder.DatumRef = ReadEpsgReference(keys, TokenKind.Datum);
        }

        if (keys.HasKey(2051))
        {
            builder.PrimeMeridianRef = ReadEpsgReference(keys, TokenKind.PrimeMeridian);
        }

        if (keys.HasKey(2052))
        {
            builder.PrimeMeridianUnitRef = ReadEpsgReference(keys, TokenKind.Unit);
        }

        if (keys.HasKey(2053))
        {
            builder.PrimeMeridianUnit = new UnitOfMeasure(keys.ReadDoubleValue(), AnchorPoint.xat, null);
        }

        if (keys.HasKey(2054))
        {
            builder.AngularUnitRef = ReadEpsgReference(keys, TokenKind.Unit);
            // The looked-up unit replaces angularUnit, which later feeds the standard parallels
            // and the longitude and latitude of origin.
            angularUnit = TransformLookupExtensions.FindObjectByKey(builder.Factory, builder.AngularUnitRef) as UnitOfMeasure;
        }

        if (keys.HasKey(2055))
        {
            // An explicit angular unit value is read after the EPSG unit key, so when both are
            // present the explicit one wins for later parameters.
            angularUnit = builder.AngularUnit = new UnitOfMeasure(keys.ReadDoubleValue(), AnchorPoint.xar, null);
        }

        if (keys.HasKey(2056))
        {
            builder.SpheroidRef = ReadEpsgReference(keys, TokenKind.Ellipsoid);
        }

        if (keys.HasKey(2057))
        {
            builder.SemiMajorAxis = keys.ReadDoubleValue();
        }

        if (keys.HasKey(2058))
        {
            builder.SemiMinorAxis = keys.ReadDoubleValue();
        }

        if (keys.HasKey(2059))
        {
            builder.InverseFlattening = keys.ReadDoubleValue();
        }

        if (keys.HasKey(2060))
        {
            // Only the azimuth parameter uses this unit; the builder is not given it.
            azimuthUnit = TransformLookupExtensions.FindObjectByKey(builder.Factory, ReadEpsgReference(keys, TokenKind.Unit)) as UnitOfMeasure;
        }

        if (keys.HasKey(2061))
        {
            builder.PrimeMeridianLongitude = keys.ReadDoubleValue();
        }

        if (keys.HasKey(3072))
        {
            builder.ProjectedCrsRef = ReadEpsgReference(keys, TokenKind.CoordinateSystem);
        }

        if (keys.HasKey(3073))
        {
            builder.ProjectedCrsName = keys.ReadStringValue();
        }

        if (keys.HasKey(3074))
        {
            builder.ProjectionRef = ReadEpsgReference(keys, TokenKind.Projection);
        }

        if (keys.HasKey(3075))
        {
            CoordinateOperationMethod ticInfo = null;

            // Code 32767 (user-defined) leaves the method null without a warning. Codes not listed
            // in the switch warn and also leave it null.
            int vzo_int = keys.ReadIntValue();
            switch (vzo_int)
            {
                case 1: ticInfo = CoordinateOperationMethod.MethodNoFlag; break;
                case 3: ticInfo = CoordinateOperationMethod.MethodIndexZero; break;
                case 7: ticInfo = CoordinateOperationMethod.MethodH; break;
                case 8:
                case 9: ticInfo = CoordinateOperationMethod.MethodF; break;
                case 10: ticInfo = CoordinateOperationMethod.MethodE; break;
                case 11: ticInfo = CoordinateOperationMethod.MethodA; break;
                case 14:
                case 16: ticInfo = CoordinateOperationMethod.MethodI; break;
                case 15: ticInfo = CoordinateOperationMethod.MethodJ; break;
                case 17: ticInfo = CoordinateOperationMethod.MethodC; break;
                case 18: ticInfo = CoordinateOperationMethod.MethodB; break;
                case 24: ticInfo = CoordinateOperationMethod.MethodL; break;
                case 27: ticInfo = CoordinateOperationMethod.MethodFlag; break;
                case 28: ticInfo = CoordinateOperationMethod.MethodG; break;
                case 9815: ticInfo = CoordinateOperationMethod.MethodIndexOne; break;
            }

            if (vzo_int != 32767 && ticInfo == null)
            {
                Diagnostics.Warn(ConfigMessageFactory.FromMessage(TextBuilder.CreateParser("GeoTIFF coordinate transform code #").Render(vzo_int, NumberStyle.Default), ConfigMessageKind.Warning));
            }

            builder.ProjectionKind = ticInfo;
        }

        if (keys.HasKey(3076))
        {
            builder.LinearUnitRef = ReadEpsgReference(keys, TokenKind.Unit);
            // Like the angular case, this sets linearUnit for the false easting and false northing
            // below. An explicit value under the next key overrides it.
            linearUnit = TransformLookupExtensions.FindObjectByKey(builder.Factory, builder.LinearUnitRef) as UnitOfMeasure;
        }

        if (keys.HasKey(3077))
        {
            linearUnit = builder.LinearUnit = new UnitOfMeasure(keys.ReadDoubleValue(), AnchorPoint.xat, null);
        }

        if (keys.HasKey(3078))
        {
            builder.SetAxisValue(SlotIndex.StandardParallel1, keys.ReadDoubleValue(), angularUnit);
        }

        if (keys.HasKey(3079))
        {
            builder.SetAxisValue(SlotIndex.StandardParallel2, keys.ReadDoubleValue(), angularUnit);
        }

        // Several alternative keys feed one slot. HasKey is tried in the listed order and stops at
        // the first match, and ReadDoubleValue then reads that matched key.
        if (keys.HasKey(3080) || keys.HasKey(3084) || keys.HasKey(3088) || keys.HasKey(3095))
        {
            builder.SetAxisValue(SlotIndex.LongitudeOfOrigin, keys.ReadDoubleValue(), angularUnit);
        }

        if (keys.HasKey(3081) || keys.HasKey(3085) || keys.HasKey(3089))
        {
            builder.SetAxisValue(SlotIndex.LatitudeOfOrigin, keys.ReadDoubleValue(), angularUnit);
        }

        if (keys.HasKey(3082) || keys.HasKey(3086) || keys.HasKey(3090))
        {
            builder.SetAxisValue(SlotIndex.FalseEasting, keys.ReadDoubleValue(), linearUnit);
        }

        if (keys.HasKey(3083) || keys.HasKey(3087) || keys.HasKey(3091))
        {
            builder.SetAxisValue(SlotIndex.FalseNorthing, keys.ReadDoubleValue(), linearUnit);
        }

        // Either of two scale-factor keys is accepted; the scale factor itself has no unit.
        if (keys.HasKey(3092) || keys.HasKey(3093))
        {
            builder.SetAxisValue(SlotIndex.ScaleFactor, keys.ReadDoubleValue(), null);
        }

        if (keys.HasKey(3094))
        {
            builder.SetAxisValue(SlotIndex.Azimuth, keys.ReadDoubleValue(), azimuthUnit);
        }

        if (keys.HasKey(3096))
        {
            builder.SetAxisValue(SlotIndex.RectifiedGridAngle, keys.ReadDoubleValue(), angularUnit);
        }

        if (keys.HasKey(4096))
        {
            builder.VerticalCrsRef = ReadEpsgReference(keys, TokenKind.CoordinateSystem);
        }

        if (keys.HasKey(4097))
        {
            builder.VerticalCrsName = keys.ReadStringValue();
        }

        if (keys.HasKey(4098))
        {
            builder.VerticalDatumRef = ReadEpsgReference(keys, TokenKind.VerticalDatum);
        }

        if (keys.HasKey(4099))
        {
            builder.VerticalUnitRef = ReadEpsgReference(keys, TokenKind.Unit);
        }

        /* Create the coordinate system. */
        CoordinateSystem coordinate_system = builder.Build();

        // Bail if no definition.
        if (coordinate_system == null && transform == null)
        {
            // With neither a coordinate system nor a transform there is nothing to report, so the
            // method returns silently before any warnings.
            return null;
        }

        /* Issue GeoTIFF errors. */
        Diagnostics.WarnAll(builder.Errors);

        // Reached when only one of the two parts exists. Each missing part is warned about and the
        // result is then null.
        if (coordinate_system == null)
        {
            Diagnostics.Warn(ConfigMessageFactory.FromMessage("No coordinate system has been specified!", ConfigMessageKind.Warning));
        }

        if (transform == null)
        {
            Diagnostics.Warn(ConfigMessageFactory.FromMessage("No raster transform has been specified!", ConfigMessageKind.Warning));
        }

        /* Create the composite raster transform. */
        if (coordinate_system != null && transform != null)
        {
            // A georeferenced raster is produced only when both the coordinate system and the
            // raster transform are available.
            return new Raster(coordinate_system, transform, citationName);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Decode GeoTIFF raster transform.
    /// </summary>
    /// <param name="ifd">IFD loader.</param>
    /// <returns>New raster transform or <c>null</c>.</returns>
    private IOrigin ReadRasterTransform(TiffIfdReader ifd)
    {
        // The Y scale is negated because raster rows increase downward while model Y increases
        // upward. A zero scale means no pixel-scale tag with at least two values was found.
        Point2 scale = Point2.Zero;
        if (ifd.TryFindField(33550))
        {
            double[] pixelScale = ifd.ReadDoubles();
            if (pixelScale.Length >= 2)
            {
                scale = new Point2(pixelScale[0], -pixelScale[1]);
            }
        }

        /* Prefer the tiepoints transforms over the affine transforms. */
        if (ifd.TryFindField(33922))
        {
            // Each tiepoint has six values: raster I, J, K then model X, Y, Z. Only the raster (0,
            // 1) and model (3, 4) pairs are used, so the second of three tiepoints starts at index
            // 6.
            double[] tiepoints = ifd.ReadDoubles();
            switch (tiepoints.Length / 6)
            {
                case 1:
                    // A single tiepoint needs a pixel scale. Without one, the code falls through
                    // to the affine tags below, as it does for unexpected tiepoint counts.
                    if (!scale.IsAt(0, 0))
                    {
                        return RasterTransform.CreateTiepointScale(new Point2(tiepoints[0], tiepoints[1]), new Point2(tiepoints[3], tiepoints[4]), scale);
                    }
                    break;

                case 3:
                    return RasterTransform.CreateBarycentric(new Point2(tiepoints[0], tiepoints[1]), new Point2(tiepoints[3], tiepoints[4]), new Point2(tiepoints[6], tiepoints[7]), new Point2(tiepoints[9], tiepoints[10]), new Point2(tiepoints[12], tiepoints[13]), new Point2(tiepoints[15], tiepoints[16]));

                default:
                    Diagnostics.Warn(ConfigMessageFactory.FromMessage(TextBuilder.CreateParser("Invalid number of tiepoints: #").Render(tiepoints.Length / 6, NumberStyle.Default), ConfigMessageKind.Warning));
                    break;
            }
        }

        /* Use the affine transforms only when 8 to 16 coefficients are given. */
        if (ifd.TryFindField(34264) || ifd.TryFindField(33920))
        {
            double[] matrix = ifd.ReadDoubles();
            // Elements 0, 1, 3 and 4, 5, 7 are the X and Y rows of a row-major 4 × 4 matrix with
            // the Z column skipped. Any other length yields no transform.
            if (matrix.Length >= 8 && matrix.Length <= 16)
            {
                return RasterTransform.CreateAffine(matrix[0], matrix[1], matrix[3], matrix[4], matrix[5], matrix[7]);
            }
        }

        return null;
    }
}

/// <summary>
/// GeoTIFF Key Directory loader.
/// </summary>
internal sealed class GeoKeyDirectory
{
    /// <summary>
    /// ASCII tag values.
    /// </summary>
    private readonly string asciiValues;

    /// <summary>
    /// Double tag values.
    /// </summary>
    private readonly double[] doubleValues;

    /// <summary>
    /// The directory.
    /// </summary>
    private readonly long[] directory;

    /// <summary>
    /// Currently selected key.
    /// </summary>
    private int currentKey;

    /// <summary>
    /// The number of keys.
    /// </summary>
    private readonly int keyCount;

    /// <summary>
    /// Try to find a key.
    /// </summary>
    /// <param name="keyId">Key identifier.</param>
    /// <returns><c>true</c> if found.</returns>
    public bool HasKey(int keyId)
    {
        // Cleared first, so a failed lookup never leaves an earlier key selected for the read
        // methods.
        this.currentKey = -1;
        if (this.directory == null)
        {
            return false;
        }

        // Entries are four longs each: key id, location tag, count, value or offset. Index 0 is
        // the header, so the inclusive bound reaches keyCount entries after it, and the length
        // test stops at a truncated table.
        for (int index = 0; index <= this.keyCount && index * 4 + 3 < this.directory.Length; index++)
        {
            if (keyId == (int)this.directory[index * 4])
            {
                /* Check for invalid tags. */
                int count = (int)this.directory[(index * 4) + 2];
                int offset = (int)this.directory[(index * 4) + 3];
                // A zero or negative count, or a negative offset, makes the key count as absent
                // even though its id matched.
                if (count <= 0 || offset < 0)
                {
                    return false;
                }

                this.currentKey = index * 4;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Read double value for a key.
    /// </summary>
    /// <returns>Value.</returns>
    public double ReadDoubleValue()
    {
        // Must follow a successful HasKey. Location 0 means the value is stored inline in the
        // fourth field; location 34736 means that field indexes the double parameter array.
        int location = (int)this.directory[this.currentKey + 1];
        switch (location)
        {
            case 0:
                return this.directory[this.currentKey + 3];
            case 34736:
                return this.ReadDoubleAt(this.directory[this.currentKey + 3]);
            default:
                // After reporting the unknown location tag, 0 is returned if the report does not
                // throw.
                TinmanException.ReportUnknownItem("Image_File_Reader_Tiff_Gkd.ReadOneFloat", "KeyType", location);
                return 0;
        }
    }

    /// <summary>
    /// Read integer value for a key.
    /// </summary>
    /// <returns>Value.</returns>
    public int ReadIntValue()
    {
        int location = (int)this.directory[this.currentKey + 1];
        switch (location)
        {
            case 0:
                return (int)this.directory[this.currentKey + 3];
            case 34736:
                // A value taken from the double array is truncated toward zero by the cast.
                return (int)this.ReadDoubleAt(this.directory[this.currentKey + 3]);
            default:
                TinmanException.ReportUnknownItem("Image_File_Reader_Tiff_Gkd.ReadOneInteger", "KeyType", location);
                return 0;
        }
    }

    /// <summary>
    /// Read an entry of the double tag values, or 0 if it does not exist.
    /// </summary>
    /// <param name="index">Entry index.</param>
    /// <returns>Value.</returns>
    private double ReadDoubleAt(long index)
    {
        // A missing double array or an out-of-range index gives 0 instead of throwing.
        if (this.doubleValues == null || index < 0 || index >= this.doubleValues.Length)
        {
            return 0;
        }

        return this.doubleValues[index];
    }

    /// <summary>
    /// Read string value for a key.
    /// </summary>
    /// <returns>Value.</returns>
    public string ReadStringValue()
    {
        // Only strings stored in the ASCII parameter tag (34737) are supported. Offset and count
        // are clamped to the string, so a bad entry shortens the result instead of failing.
        int location = (int)this.directory[this.currentKey + 1];
        int count = (int)this.directory[this.currentKey + 2];
        int offset = (int)this.directory[this.currentKey + 3];
        if (location == 34737)
        {
            offset = MathUtil.Clamp(offset, 0, this.asciiValues.Length);
            count = MathUtil.Clamp(count, 0, this.asciiValues.Length - offset);
            if (count == 0)
            {
                return "";
            }
            // A trailing '|' ends each GeoTIFF ASCII value and is dropped. For "WGS 84|NAD27|"
            // with offset 7 and count 6, the result is "NAD27".
            if (asciiValues[offset + count - 1] == '|')
            {
                count--;
            }
            if (count == 0)
            {
                return "";
            }
            return CharCategories.TrimControls(this.asciiValues.Substring(offset, count), FormatOptions.None);
        }
        // Any other location is reported and returns null, unlike the numeric readers, which
        // return 0.
        TinmanException.ReportUnknownItem("Image_File_Reader_Tiff_Gkd.ReadOneString", "KeyType", location);
        return null;
    }

    /// <summary>
    /// Load GeoTIFF tags.
    /// </summary>
    /// <param name="ifd">IFD loader.</param>
    internal GeoKeyDirectory(TiffIfdReader ifd)
    {
        // Each of the three tags is optional. A missing directory makes every HasKey call false,
        // and the double and ASCII arrays stay null when absent.
        if (ifd.TryFindField(34735))
        {
            this.directory = ifd.ReadLongs();
            // The key count comes from the fourth header value. For example, a header of 1, 1, 0,
            // 5 announces five key entries.
            this.keyCount = this.directory.Length > 3 ? (int)this.directory[3] : 0;
        }

        if (ifd.TryFindField(34736))
        {
            this.doubleValues = ifd.ReadDoubles();
        }

        if (ifd.TryFindField(34737))
        {
            this.asciiValues = ifd.ReadFirstString();
        }
    }
}
