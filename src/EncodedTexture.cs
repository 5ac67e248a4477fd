internal sealed partial class EncodedTexture : TextureSource
{
  private readonly Guid128                            m_png;
  private readonly PixelFormat                        m_pixelFormat;
  private readonly int                                m_hashCode;
  /// <summary>
  /// Holds the encoded image bytes. ToConfig embeds them unchanged as the "source" child, and Enter
  /// decodes them again on every call.
  /// </summary>
  private readonly sbyte[]                            m_blob;


  public
  override
  ConfigValue                                         ToConfig        ()
  {
    return  TextureSchema.Instance.GetInstance().SymbolOfPxb.GetPrototype().NewInstance().SetChild("source", ColorBuffer.EmbedData(m_blob)).SetChild("format", PixelFormat.Configurator.ToValue(m_pixelFormat)).Resolve(this);
  }

  public
  override
  PixelFormat                                         Format
  {
    get { return  m_pixelFormat; }
  }

  public
  override
  int                                                 GetHashCode     ()
  {
    return  m_hashCode;
  }

  public
  override
  ColorBuffer                                         Enter           ()
  {
    // Decodes a fresh ColorBuffer from the stored bytes on each call; no decoded result is kept.
    return  ColorBuffer.FromStream(MemoryDataStream.FromBytes(m_blob));
  }


  internal
  EncodedTexture                                      (sbyte[] blob, PixelFormat pixelFormat)
  {
    m_pixelFormat         = pixelFormat;

    m_blob                = blob;
    // m_png is computed from the blob bytes through the BlockProcessorBase chain and parsed into a
    // Guid128. Two textures with identical bytes therefore get the same value.
    m_png                 = Guid128.Parse(BlockProcessorBase.Create().Copy().UpdateBytes(m_blob, 0, -1).ToByteArray(null, 0), 0);


    int                                               hashCode = 1954992223;

    // Only the two halves of m_png feed the hash, so the pixel format has no effect on it.
    hashCode = HashCodeCombiner.CombineLong(m_png.Upper, hashCode);
    hashCode = HashCodeCombiner.CombineLong(m_png.Lower, hashCode);

    m_hashCode = hashCode;
  }
}
