/// <summary>
/// Reads a LAS point cloud into a single point draw call. DoReadModel parses the header fields it
/// needs and stores the per-axis scale and offset in fields. It then seeks to the point records and
/// passes the layout for the file's point data format to ReadPoints. ReadPoints turns each record
/// into one vertex, scaling the integer coordinates and taking its color from the RGB fields or,
/// when there are none, from the classification or intensity. The resulting mesh is transformed,
/// bounded and wrapped in a ModelNode.
/// </summary>
internal sealed class LasReader : MeshReaderBase
{
  private double _offsetX;
  private double _offsetY;
  private double _offsetZ;
  private double _scaleX;
  private double _scaleY;
  private double _scaleZ;

  [Borrowed]
  private BinaryStream _stream;

  private MeshBuilder _builder;

  protected override void ReleaseResources()
  {
    if (_stream != null)
    {
      _stream.Dispose();
      _stream = null;
    }

    _builder = null;

    base.ReleaseResources();
  }

  protected override IModelNode DoReadModel()
  {
    var stream = ((ReadAheadStream2) Source.OpenStream()).CreateReadAhead(65536, 16);
    try
    {
      if (stream.ReadInt32() != 1179861324)
        throw ArchiveIoException.ForInvalidFile("ModelFormat_Las_Reader.DoReadModel", stream.Path, "LAS", null);

      // The header is consumed strictly in order; each Skip passes over fields not used here, so
      // every later read depends on these exact byte counts.
      stream.Skip(92L);
      // The point data offset is read as an unsigned 32-bit value and is used below to seek to the
      // first record.
      long pointDataOffset = stream.ReadUInt32();
      stream.Skip(4L);
      int pointFormat = stream.ReadUInt8();
      stream.Skip(2L);
      var pointCount = stream.ReadInt32();
      stream.Skip(20L);

      _scaleX = stream.ReadDouble();
      _scaleY = stream.ReadDouble();
      _scaleZ = stream.ReadDouble();
      _offsetX = stream.ReadDouble();
      _offsetY = stream.ReadDouble();
      _offsetZ = stream.ReadDouble();

      // For formats 6 and up, a zero legacy count means the real count lies further on; skipping
      // 68 bytes past the offsets reaches it.
      if (pointCount == 0 && pointFormat >= 6)
      {
        stream.Skip(68L);
        pointCount = stream.ReadInt32();
      }

      // Seeking by the difference from the current position works only because the header up to
      // here has been read sequentially.
      stream.Skip(pointDataOffset - stream.Position);

      _builder = new MeshBuilder();

      // Each case passes the width of the return field, the bytes to skip after the classification
      // byte, and the bytes to skip after RGB, or -1 for a layout without RGB. For example, format
      // 3 skips 1 byte and then 12 bytes, reads RGB, and skips nothing after it.
      switch (pointFormat)
      {
        case 0:
          ReadPoints(stream, pointCount, 1, 4, -1);
          break;
        case 1:
          ReadPoints(stream, pointCount, 1, 12, -1);
          break;
        case 2:
          ReadPoints(stream, pointCount, 1, 4, 0);
          break;
        case 3:
          ReadPoints(stream, pointCount, 1, 12, 0);
          break;
        case 4:
          ReadPoints(stream, pointCount, 1, 41, -1);
          break;
        case 5:
          ReadPoints(stream, pointCount, 1, 12, 29);
          break;
        case 6:
          ReadPoints(stream, pointCount, 2, 13, -1);
          break;
        case 7:
          ReadPoints(stream, pointCount, 2, 13, 0);
          break;
        case 8:
          ReadPoints(stream, pointCount, 2, 13, 2);
          break;
        case 9:
          ReadPoints(stream, pointCount, 2, 42, -1);
          break;
        case 10:
          ReadPoints(stream, pointCount, 2, 13, 31);
          break;
        default:
          throw ArchiveIoException.ForUnsupported("ModelFormat_Las_Reader.DoReadModel", stream.Path, "LAS",
            TextBuilder.CreateParser("Unknown point data format ID: #").Arg((long) pointFormat, NumberStyle.Default));
      }

      var mesh = _builder.BuildMesh();

      ApplyTransform(mesh);
      UpdateBounds(mesh);

      // All vertices form one Points range from 0 to the builder's count, with no index array and
      // no material.
      return new ModelNode(Name, ScanFlags.None).AddDrawCall(new DrawCall(
        GeometryBase.CreateFromData(mesh, null), PrimitiveRange.Points(0, _builder.Count),
        null, ViewFlags.Visible, 0));
    }
    finally
    {
      stream.Dispose();
    }
  }

  internal LasReader(IFlagged source)
    : base(source, FormatBase.LasNode.Title)
  {}

  /// <summary>
  /// count is the number of records; a record's size follows from the fixed fields read here plus
  /// returnSize, skipBeforeColor and skipAfterColor.
  /// </summary>
  private void ReadPoints(BinaryStream stream, int count, int returnSize, int skipBeforeColor,
    int skipAfterColor = -1)
  {
    while (count-- > 0)
    {
      var x = stream.ReadInt32();
      var y = stream.ReadInt32();
      var z = stream.ReadInt32();
      int intensity = stream.ReadUInt16();

      stream.Skip(returnSize);

      long color, classColor;

      // The low five bits of the classification byte pick a fixed packed color for classes 2, 3,
      // 4, 5, 6 and 9; every other class gets a gray made from the intensity.
      switch (stream.ReadByte() & 31)
      {
        case 2:
          classColor = -175569573706259L;
          break;
        case 3:
          classColor = -272495873030102L;
          break;
        case 4:
          classColor = -190517832251350L;
          break;
        case 5:
          classColor = -163848707438777L;
          break;
        case 6:
          classColor = -235865791903899L;
          break;
        case 9:
          classColor = -273785876375450L;
          break;
        default:
          // The intensity fills all three channels, with alpha at 65535; for example, an intensity
          // of 32768 gives half of each channel.
          classColor = PackedColor.FromChannels(intensity, intensity, intensity, 65535);
          break;
      }

      stream.Skip(skipBeforeColor);

      // A negative skipAfterColor means the record has no RGB, so the classification color is
      // used; zero or more reads three 16-bit channels and then skips the rest.
      if (skipAfterColor >= 0)
      {
        int red = stream.ReadUInt16();
        int green = stream.ReadUInt16();
        int blue = stream.ReadUInt16();

        stream.Skip(skipAfterColor);

        color = PackedColor.FromChannels(red, green, blue, 65535);
      }
      else
      {
        color = classColor;
      }

      // Each integer coordinate becomes coordinate * scale + offset; for example, x 1234 with
      // scale 0.01 and offset 500 gives 512.34.
      _builder.AddNormal(x * _scaleX + _offsetX, y * _scaleY + _offsetY, z * _scaleZ + _offsetZ)
        .AddColor(color)
        .FinishVertex();
    }
  }
}
