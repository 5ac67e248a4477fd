/*
 * Reads a TGA image, either uncompressed or run-length encoded, and emits it as rows of packed
 * colour values. The constructor parses the header and the optional footer, reads any colour map
 * through ReadPixel, and records where the pixel data starts. ChooseFormat sets the pixelFormat
 * and alphaMask state that ReadPixel switches on, so it must run before each batch of ReadPixel
 * calls. On the first ReadRows call, run-length data is expanded once into an in-memory stream;
 * after that, each row is located by offset arithmetic.
 */
using SV = System;

internal sealed class TgaImageReader : ChannelNode
{
  internal TgaImageReader( Axes axes, [Borrowed] BinaryStream source ) : base( axes )
  {
    try
    {
      SourceFormat = ImageDefaults.Tga;
      SourcePath = source.ajng;
      Diagnostics.SelectPart( "TGA", ( ExpressionNode ) null );

      // A non-seekable source is copied into a buffered store, because the footer is read from the
      // end of the file and rows are later reached by setting Position.
      if ( source.CanSeek )
        stream = source;
      else
        stream = ( ( BufferedByteStream ) ( ( ReadAheadStream2 ) source ).CopyToStore( true ) ).GetBufferedStream( 65536, true );

      stream.Endianness = ByteOrder.LittleEndian;
      long extensionOffset = 0L;
      bool noFooter = false;

      // The footer is an extension offset, four skipped bytes and the signature. Files too short
      // to hold one keep extensionOffset at 0, so the extension check below is skipped.
      if ( stream.Length >= FooterSignature.Length + 8L )
      {
        sbyte[] signature = new sbyte[FooterSignature.Length];
        stream.Position = stream.Length - signature.Length - 8L;
        extensionOffset = stream.ReadUInt32();
        stream.Skip( 4L );
        stream.ReadSByteArray( signature, 0, signature.Length );

        if ( !ArrayUtil.AreEqual( signature, FooterSignature ) )
          noFooter = true;
      }

      stream.Position = 0L;
      int idLength = stream.ReadUInt8();
      stream.Skip( 1L );
      int imageType = stream.ReadUInt8();

      // Types 9, 10 and 11 are the run-length variants of 1, 2 and 3.
      bool isColorMapped = imageType == 1 || imageType == 9;
      bool isGray = imageType == 3 || imageType == 11;
      isRunLengthEncoded = imageType == 9 || imageType == 10 || imageType == 11;

      switch ( imageType )
      {
        case 1 : case 2 : case 3 : case 9 : case 10 : case 11 : break;
        default : throw ErrorFactory.InvalidFormat( "Image_File_Reader_Tga.Image_File_Reader_Tga", "TGA", ( ErrorContext ) stream, TextBuilder.CreateParser( "image type: #" ).njh( ( double ) imageType, NumberStyle.Default ) );
      }

      colorMapFirstIndex = stream.ReadUInt16();
      int colorMapLength = stream.ReadUInt16();
      int colorMapBits = stream.ReadUInt8();

      switch ( colorMapBits )
      {
        case 0 : case 15 : case 16 : case 24 : case 32 : break;
        default : throw ErrorFactory.InvalidFormat( "Image_File_Reader_Tga.Image_File_Reader_Tga", "TGA", ( ErrorContext ) stream, TextBuilder.CreateParser( "color map bits: #" ).njh( ( double ) colorMapBits, NumberStyle.Default ) );
      }

      stream.Skip( 4L );
      int width = stream.ReadUInt16();
      int height = stream.ReadUInt16();

      if ( width <= 0 || height <= 0 )
        throw ErrorFactory.InvalidFormat( "Image_File_Reader_Tga.Image_File_Reader_Tga", "TGA", ( ErrorContext ) stream, TextBuilder.CreateEncoder( "image size: # x #" ).Append( ( long ) width, NumberStyle.Default ).njh( ( long ) height, NumberStyle.Default ) );

      int pixelBits = stream.ReadUInt8();
      if ( isColorMapped && pixelBits > 8 )
        throw ErrorFactory.InvalidFormat( "Image_File_Reader_Tga.Image_File_Reader_Tga", "TGA", ( ErrorContext ) stream, TextBuilder.CreateParser( "index bits: #" ).njh( ( long ) pixelBits, NumberStyle.Default ) );
      // Rounds the bit count up to whole bytes: 15 or 16 bits give (15+7)>>3 = 2, and 24 gives 3.
      bytesPerPixel = pixelBits + 7 >> 3;
      int descriptor = stream.ReadUInt8();
      // The low four descriptor bits give the alpha bit count; bit 4 set means pixels run right to
      // left, and bit 5 clear means rows are stored bottom-up.
      int alphaBits = descriptor & 15;
      isRightToLeft = ( descriptor & 0x10 ) != 0;
      isBottomUp = ( descriptor & 0x20 ) == 0;
      stream.Skip( idLength );

      if ( colorMapLength > 0 )
      {
        // Map entries are decoded as direct colour at their own width, with 8 alpha bits for
        // 32-bit entries, 1 for 16-bit entries and none otherwise.
        ChooseFormat( false, colorMapBits, colorMapBits == 32 ? 8 : colorMapBits == 16 ? 1 : 0 );
        colorMap = new long[colorMapLength];
        for ( int i = 0; i < colorMapLength; i = i + 1 ) colorMap[i] = ReadPixel();
      }
      // Runs after the map is read, so the pixel format chosen here applies only to image pixels
      // and leaves the decoded map entries untouched.
      ChooseFormat( isColorMapped, pixelBits, alphaBits );
      dataOffset = stream.Position;

      // Applies only when the signature matched and the footer gives a nonzero offset. If the
      // tested byte is 0, the alpha mask is ORed into later pixels and into the map entries read
      // so far.
      if ( !noFooter && extensionOffset != 0L )
      {
        stream.Position = extensionOffset + 494L;
        if ( stream.ReadUInt8() == 0 )
        {
          alphaMask = -0x1000000000000L;
          for ( int i = 0; i < colorMapLength; i = i + 1 ) colorMap[i] = colorMap[i] | -0x1000000000000L;
        }
        stream.Position = dataOffset;
      }
      SetGamma( -2.2 );
      SetColorMapping( ColorMapping.Bitmap );
      SetSize( width, height, ( RenderFlags2 ) ( ( isGray ? 1 : 2 ) | ( alphaBits > 0 && alphaMask == 0L ? 4 : 0 ) ) );
      // Byte length of one stored row, for example width 100 at 3 bytes per pixel gives 300.
      // Expanded run-length data uses the same layout.
      rowStride = width * bytesPerPixel;
    }
    catch ( SV::Exception ) { Dispose(); throw; }
  }

  /// <summary>
  /// Resets alphaMask first so that the mask from the colour-map call does not carry over. 24- and
  /// 32-bit data are accepted with any alpha count, and unlisted combinations throw. For example,
  /// 16 bits with 8 alpha bits give format 4, read as gray and alpha bytes.
  /// </summary>
  private void ChooseFormat( bool isIndexed, int bits, int alphaBits )
  {
    alphaMask = 0L;
    switch ( bits )
    {
      case 8 : if ( alphaBits == 0 ) { pixelFormat = isIndexed ? 0 : 1; return; } break;
      case 15 : if ( alphaBits == 0 ) { pixelFormat = 3; alphaMask = -0x1000000000000L; return; } break;
      case 16 : if ( alphaBits == 0 ) { pixelFormat = isIndexed ? 2 : 3; return; } else if ( alphaBits == 1 ) { pixelFormat = 3; return; } else if ( alphaBits == 8 ) { pixelFormat = 4; return; } break;
      case 24 : pixelFormat = 5; return;
      case 32 : pixelFormat = 6; return;
    }
    throw ErrorFactory.InvalidFormat( "Image_File_Reader_Tga.ChooseFormat", "TGA", ( ErrorContext ) stream, TextBuilder.CreateFormatter( "format: # / # pixel / # alpha" ).AppendValue( isIndexed ? "index" : "color", ( TextEscaper ) null ).Append( ( long ) bits, NumberStyle.Default ).njh( ( long ) alphaBits, NumberStyle.Default ) );
  }

  /// <summary>
  /// Expands the whole image into a buffer of PixelWidth*RowCount*bytesPerPixel bytes. Each
  /// packet's count is clamped to the pixels still remaining, so an oversized count cannot overrun
  /// the buffer.
  /// </summary>
  private void DecodeRunLength()
  {
    int remaining = PixelWidth * RowCount, pixelSize = bytesPerPixel;
    ByteBuffer buffer = ByteBuffer.Allocate( remaining * pixelSize );

    for ( int end = 0; remaining > 0; )
    {
      int header = stream.ReadSByte(), count = ( header & 0x7F ) + 1;
      if ( count > remaining ) count = remaining;
      remaining -= count;

      // A header with the high bit clear marks a raw packet of count pixels. A run of one pixel is
      // read the same way.
      if ( header >= 0 || count <= 1 )
      {
        end += pixelSize * count;
        buffer.Limit = end;
        stream.ReadAll( buffer );
        continue;
      }

      // A run packet stores one pixel, which is then copied count-1 times. For example, header
      // 0x82 (-126 as sbyte) gives count 3: one pixel is read, then copied twice.
      int start = end; end += pixelSize;
      buffer.Limit = end;
      stream.ReadAll( buffer );
      buffer.Limit = end + pixelSize * --count;

      while ( count-- > 0 )
      {
        buffer.CopyRange( start, buffer, end, pixelSize );
        end += pixelSize;
        buffer.Position = end;
      }
    }
    // The expanded buffer replaces the stream, and dataOffset becomes 0 so that the row offsets in
    // ReadRows stay valid.
    buffer.Flip();
    stream.Dispose();
    stream = null;
    stream = MemoryDataStream.FromBuffer( buffer );
    dataOffset = 0L;
  }

  /// <summary>
  /// Returns one packed colour for the current pixelFormat. Indexed values are shifted by
  /// colorMapFirstIndex, and any index outside the map yields 0.
  /// </summary>
  private long ReadPixel()
  {
    int index;
    switch ( pixelFormat )
    {
      case 0: if ( ( index = stream.ReadUInt8() - colorMapFirstIndex ) < 0 || index >= colorMap.Length ) return 0L; else return colorMap[index];
      case 1: int gray = stream.ReadUInt8(); return PackedColor.FromBytes( gray, gray, gray, 0xFF );
      case 2: if ( ( index = stream.ReadUInt16() - colorMapFirstIndex ) < 0 || index >= colorMap.Length ) return 0L; else return colorMap[index];
      case 3: return PackedColor.FromBgr565( ( int ) stream.ReadInt16(), true ) | alphaMask;
      case 4: gray = stream.ReadUInt8(); int alpha = stream.ReadUInt8(); return PackedColor.FromBytes( gray, gray, gray, alpha ) | alphaMask;
      // Bytes are stored in blue, green, red order, and alpha is set to opaque.
      case 5: int green, blue; blue = stream.ReadUInt8(); green = stream.ReadUInt8(); return PackedColor.FromBytes( stream.ReadUInt8(), green, blue, 0xFF );
      default: return PackedColor.FromArgb8888( stream.ReadInt32(), true ) | alphaMask;
    }
  }

  /// <summary>
  /// Compared against the last bytes of the file to detect the footer.
  /// </summary>
  private static readonly sbyte[] FooterSignature = new sbyte[18] { 84, 82, 85, 69, 86, 73, 83, 73, 79, 78, 45, 88, 70, 73, 76, 69, 46, 0 };
  private readonly int bytesPerPixel;
  private long[] colorMap;
  private readonly int colorMapFirstIndex;
  private bool isRunLengthEncoded;
  private readonly bool isRightToLeft;
  private readonly bool isBottomUp;
  private int pixelFormat;
  private long alphaMask;
  private long dataOffset;

  [ Borrowed ]
  private BinaryStream stream;

  private readonly int rowStride;

  protected override void ReleaseResources()
  {
    if ( stream != null ) { stream.Dispose(); stream = null; }
    colorMap = null;
    base.ReleaseResources();
  }

  protected override void ReadRows( int row, AudioChunk chunk )
  {
    // Expansion happens on the first call only; clearing the flag keeps later calls from decoding
    // again.
    if ( isRunLengthEncoded ) { DecodeRunLength(); isRunLengthEncoded = false; }
    // For bottom-up images, row 0 maps to the last stored row: with 10 rows, row 0 reads at
    // dataOffset + 9*rowStride.
    long position = isBottomUp ? dataOffset + ( RowCount - 1 - row ) * rowStride : dataOffset + row * rowStride;
    stream.Position = position;

    // Right-to-left rows fill samples from the last column back, so output is always left to
    // right.
    if ( isRightToLeft ) for ( int i = PixelWidth - 1; i >= 0; i = i - 1 ) chunk.SetSample( i, ReadPixel() );
    else for ( int i = 0; i < PixelWidth; i = i + 1 ) chunk.SetSample( i, ReadPixel() );
    EmitRow( chunk );
  }

  /// <summary>
  /// Nothing needs skipping, since ReadRows seeks directly to each requested row.
  /// </summary>
  protected override void DiscardRows( int index ) {}
}
