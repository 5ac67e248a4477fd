/// <summary>
/// Describes an image texture as a byte location plus an optional image format, an optional pixel
/// format and a color-space flag, and decodes it into a color buffer when Enter is called. Enter
/// opens the location and resolves the image format, either the given one or one sniffed from the
/// header by FindImageFormat, which opens the location a second time. It then loads and rescales
/// the image and converts it when a pixel format is set. Equality and the precomputed hash both
/// cover all four fields, so WithSampler can hand back this same instance when nothing changes.
/// </summary>
internal sealed class GltfTexture : TextureSource
{
  private readonly int _hashCode;
  private readonly ImageDefaults _imageFormat;
  private readonly bool _colorSpaceSrgb;
  private readonly ImageBytes _location;
  private readonly PixelFormat _pixelFormat;

  public override ConfigValue ToConfig() => ConfigValue.EmptyValue;

  public override PixelFormat Format => _pixelFormat;

  public override bool Equals(IComparableKey other)
  {
    if ((object) other == (object) this)
      return true;

    var candidate = (object) other as GltfTexture;

    if (candidate == null)
      return false;

    // Formats are compared by reference, while the constructor hashes their title and name
    // instead.
    return (object) _imageFormat == (object) candidate._imageFormat
      && _colorSpaceSrgb == candidate._colorSpaceSrgb
      && EqualityHelper<ImageBytes>.AreEqual(_location, candidate._location)
      && (object) _pixelFormat == (object) candidate._pixelFormat;
  }

  public override int GetHashCode() => _hashCode;

  public override ColorBuffer Enter()
  {
    var stream = _location.OpenStream();
    try
    {
      var imageFormat = FindImageFormat((ErrorContext) stream);
      try
      {
        var image = ImageSource.FromFile(DataSource.FromStream(stream), imageFormat)
          .CreateFromScale(_colorSpaceSrgb ? -2.2 : 1d).ToMutable();

        // Without a pixel format the image keeps the count and precision it was decoded with;
        // otherwise both are mapped through the pixel format and a new grid is created.
        if (_pixelFormat != null)
          image = ((ISelfFactory<IMutableMeasurement>) image).CreateGrid(_pixelFormat.Map(image.Count),
            _pixelFormat.Map(image.Precision), Alignment2.Default);

        return image.Resolve();
      }
      catch (ParseException ex)
      {
        throw ArchiveIoException.ForDataFormat("ModelFormat_Gltf_Texture.ReadPixels",
          imageFormat.Title, ex.Message);
      }
    }
    finally
    {
      stream.Dispose();
    }
  }

  public override SampleLevel CreateTextureBuffer() => CreateBuffer(Format, _colorSpaceSrgb);

  public GltfTexture WithSampler(PixelFormat pixelFormat, bool colorSpaceSrgb)
  {
    // This check uses the same reference comparison as Equals, so returning this is equivalent to
    // building an equal copy.
    if ((object) _pixelFormat == (object) pixelFormat && _colorSpaceSrgb == colorSpaceSrgb)
      return this;

    return new GltfTexture(_location, _imageFormat, pixelFormat, colorSpaceSrgb);
  }

  public override string ToString()
  {
    return TextBuilder.CreateWriter("glTF ( #, #/#/# ) ")
      .Arg((object) _location)
      .Arg(_imageFormat == null ? "?" : _imageFormat.Title, (TextEscaper) null)
      .Arg(_pixelFormat == null ? "?" : _pixelFormat.Name, (TextEscaper) null)
      .Arg(_colorSpaceSrgb ? "sRGB" : "linear", (TextEscaper) null);
  }

  internal GltfTexture(ImageBytes location, ImageDefaults imageFormat,
    PixelFormat pixelFormat, bool colorSpaceSrgb)
  {
    _location = location;
    _imageFormat = imageFormat;
    _pixelFormat = pixelFormat;
    _colorSpaceSrgb = colorSpaceSrgb;

    // All fields are readonly, so the hash is computed once here; a null format adds nothing to
    // it.
    var hashCode = 2054554649;
    hashCode = HashCodeCombiner.MixInt(colorSpaceSrgb ? -1 : 0, hashCode);
    hashCode = HashCodeCombiner.CombineObject(location, hashCode);

    if (imageFormat != null)
      hashCode = HashCodeCombiner.CombineString(imageFormat.Title, hashCode, true);
    if (pixelFormat != null)
      hashCode = HashCodeCombiner.CombineString(pixelFormat.Name, hashCode, true);

    _hashCode = hashCode;
  }

  private ImageDefaults FindImageFormat(ErrorContext context)
  {
    if (_imageFormat != null)
      return _imageFormat;

    int headerSize;
    // MaxDepth is the number of header bytes the registered formats inspect; a negative depth
    // skips detection and goes straight to the unknown-format error.
    if ((headerSize = ImageDefaults.Formats.MaxDepth) >= 0)
    {
      var header = ByteBuffer.Allocate(headerSize);
      ImageDefaults imageFormat;
      try
      {
        // The header is read from a separate stream, so the stream Enter passes in as context
        // keeps its position for decoding.
        var stream = _location.OpenStream();
        try
        {
          stream.ReadAll(header);
        }
        finally
        {
          stream.Dispose();
        }

        header.Flip();
        // FindNode can return a node that is not an ImageDefaults; the as cast turns it into null,
        // which falls through to the error below.
        imageFormat = (object) ImageDefaults.Formats.FindNode(header) as ImageDefaults;
      }
      finally
      {
        header.Dispose();
      }

      if (imageFormat != null)
        return imageFormat;
    }

    throw ArchiveIoException.ForFileErrorText("ModelFormat_Gltf_Texture.FindImageFormat",
      context.Path, "unknown image format");
  }
}
