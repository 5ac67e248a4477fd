/*
 * Texture backed by an image value, an optional target pixel format and an sRGB flag. Enter
 * decodes the image to a ColorBuffer, and Resolve fills a SignedIntRaster from the image's
 * normalised measurement. CreateTextureBuffer asks the image to compute a sample level. Each of
 * these three paths rethrows a ParseException as an ArchiveIoException with its own source label.
 * The hash code is computed once in the constructor and is also the first test in Equals.
 */
using System;


internal sealed class ImageTexture : TextureSource
{
  /// <summary>
  /// May be null. CreateTextureBuffer then takes the format from the image's measured render
  /// format, and the hash treats null as an empty name.
  /// </summary>
  private readonly PixelFormat                        m_pixelFormat;
  private readonly int                                m_hashCode;
  private readonly IUnitValue                         m_image;
  private readonly bool                               m_srgb;


  public
  override
  ConfigValue                                         ToConfig        ()
  {
    return  TextureSchema.Instance.GetInstance().EncodeSchema.GetPrototype().NewInstance().SetConfigured("source", (IFactory)m_image).SetChild("format", PixelFormat.Configurator.ToValue(m_pixelFormat)).SetBool("srgb", m_srgb).Resolve(this);
  }

  public
  override
  PixelFormat                                         Format
  {
    get { return  m_pixelFormat; }
  }

  public
  override
  bool                                                Equals          (IComparableKey other)
  {
    if  (other == this)  return  true;

    if  (!(other is ImageTexture other2))  return  false;
    // After this cheap hash check, the pixel format is compared by reference and the image by
    // Equals. The srgb flag enters the comparison only through the hash.
    if  (m_hashCode != other2.m_hashCode)  return  false;
    if  (!ReferenceEquals(m_pixelFormat, other2.m_pixelFormat))  return  false;
    if  (!m_image.Equals(other2.m_image))  return  false;
    return  true;
  }

  public
  override
  int                                                 GetHashCode     ()
  {
    return  m_hashCode;
  }


  public
  override
  SignedIntRaster                                     Resolve         (ColorMapping mapping)
  {
    IMutableMeasurement                               map;


    try
    {
      map = m_image.Normalize();
    }
    catch  (ParseException e)
    {
      throw  ArchiveIoException.ForDataFormat("ModelTexture_Image.ReadElevation", "IImage", e.Message);
    }


    using  (map)
    {
      // map is disposed when the using block exits, after ReadAll has copied its data into grid.
      // The returned grid does not depend on map afterwards.
      SignedIntRaster                                 grid = SignedIntRaster.Create(map.Count, map.Precision);

      grid.ColorMap = mapping;
      RasterExtensions2.ReadAll(grid, map);
      return  grid;
    }
  }

  public
  override
  ColorBuffer                                         Enter           ()
  {
    try
    {
      return  m_image.Normalize().Resolve();
    }
    catch  (ParseException e)
    {
      throw  ArchiveIoException.ForDataFormat("ModelTexture_Image.ReadPixels", "IImage", e.Message);
    }
  }

  public
  override
  SampleLevel                                         CreateTextureBuffer ()
  {
    try
    {
      PixelFormat                                     rgb = Format;

      // A null format means the image's own format is used, derived from Measure().Render.
      if  (rgb == null)  rgb = PixelFormat.FromFormat(m_image.Measure().Render);


      return  m_image.Compute(Orientation.Any, rgb, 0, m_srgb);
    }
    catch  (ParseException e)
    {
      throw  ArchiveIoException.ForDataFormat("ModelTexture_Image.ReadTexels", "IImage", e.Message);
    }
  }


  internal
  ImageTexture                                        (IUnitValue image, PixelFormat pixelFormat, bool srgb)
  {
    m_image               = image;
    m_pixelFormat         = pixelFormat;
    m_srgb                = srgb;


    // The hash mixes the format's UniformName (empty string when null), the image object and the
    // srgb flag as -1 or 0.
    int                                               hashCode = HashCodeCombiner.CombineString((m_pixelFormat == null ? "" : m_pixelFormat.UniformName), 1951067891, true);

    hashCode = HashCodeCombiner.CombineObject(image, hashCode);
    hashCode = HashCodeCombiner.MixInt((srgb ? -1 : 0), hashCode);

    m_hashCode = hashCode;
  }
}
