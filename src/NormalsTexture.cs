/*
 * Derives a normal map from another texture node. Enter takes the source's pixels and reads them
 * into a SignedIntRaster. It then computes normals into a FloatNormalRaster scaled by the
 * configured height and writes them back into the same ColorBuffer it got from the source. The
 * format is always Rgba, and Equals compares height and source after the hash. CreateTextureBuffer
 * creates its level with the flag false.
 */
using System;


internal sealed class NormalsTexture : TextureSource
{
  private readonly int                                m_hashCode;
  private readonly double                             m_height;
  private readonly IScopeNode                         m_source;


  public
  override
  ConfigValue                                         ToConfig        ()
  {
    return  TextureSchema.Instance.GetInstance().SymbolOfNormals.GetPrototype().NewInstance().SetConfigured("source", (IFactory)m_source).SetNumber("height", m_height).Resolve(this);
  }

  public
  override
  PixelFormat                                         Format
  {
    get { return  PixelFormat.Rgba; }
  }

  public
  override
  bool                                                Equals          (IComparableKey other)
  {
    if  (other == this)  return  true;

    if  (!(other is NormalsTexture other2))  return  false;
    if  (m_hashCode != other2.m_hashCode)  return  false;
    if  (m_height != other2.m_height)  return  false;
    if  (!m_source.Equals((IComparableKey)other2.m_source))  return  false;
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
  ColorBuffer                                         Enter           ()
  {
    ColorBuffer                                       result = m_source.Enter();
    SignedIntRaster                                   grey = SignedIntRaster.CreateFrom(RasterExtensions2.OpenCursor(result));


    FloatNormalRaster                                 normals = new FloatNormalRaster(grey.Width4, grey.Height4);


    // The horizontal scale is one over the larger side, for example 1/512 for a 512x256 source.
    // The vertical scale is m_height divided by 1.073741823e+09, passed as a float.
    normals.ComputeSecondDerivative(grey, new AspectRatio(1f / MathUtil.Max(grey.Width4, grey.Height4), (float)(m_height / 1.073741823e+09)));
    // The normals overwrite result, so the source pixels in that buffer are not kept.
    RasterExtensions2.ReadAll(result, RasterExtensions2.OpenCursor(normals));
    return  result;
  }

  public
  override
  SampleLevel                                         CreateTextureBuffer ()
  {
    return  this.CreateBuffer(Format, false);
  }


  internal
  NormalsTexture                                      (IScopeNode source, double height)
  {
    m_source              = source;
    m_height              = height;


    // Height and source both feed the hash, matching the fields Equals compares.
    int                                               hashCode = HashCodeCombiner.CombineDouble(height, 863656313);

    hashCode = HashCodeCombiner.CombineObject(source, hashCode);

    m_hashCode = hashCode;
  }
}
