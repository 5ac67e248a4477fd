/*
 * Wraps another texture node and inverts selected channels using a 4-bit mask: 1 red, 2 green, 4
 * blue, 8 alpha. Enter takes the source's ColorBuffer and rewrites each packed pixel in place with
 * the chosen channels flipped. GetChild composes further inversions by XOR, so repeated inversions
 * cancel. ToConfig writes the mask back as four booleans, and Format is taken from the source's
 * Children property.
 */
using System;


internal sealed class InvertTexture : TextureSource
{
  private readonly int                                m_channels;
  private readonly int                                m_hashCode;
  private readonly IScopeNode                         m_source;


  public
  override
  ConfigValue                                         ToConfig        ()
  {
    return  TextureSchema.Instance.GetInstance().SymbolOfInvert.GetPrototype().NewInstance().SetConfigured("source", (IFactory)m_source).SetBool("red", (m_channels & 0x1) != 0).SetBool("green", (m_channels & 0x2) != 0).SetBool("blue", (m_channels & 0x4) != 0).SetBool("alpha", (m_channels & 0x8) != 0).Resolve(this);
  }

  public
  override
  PixelFormat                                         Format
  {
    get { return  m_source.Children; }
  }

  public
  override
  bool                                                Equals          (IComparableKey other)
  {
    if  (other == this)  return  true;

    if  (!(other is InvertTexture other2))  return  false;
    if  (m_hashCode != other2.m_hashCode)  return  false;
    if  (m_channels != other2.m_channels)  return  false;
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
  IScopeNode                                          GetChild        (int channels)
  {
    // Only the low four bits count; for example, 0x13 becomes 0x3.
    channels &= 15;

    if  (channels == 0)  return  this;

    // Inverting twice cancels out. With m_channels=0x3, a request for 0x1 gives 0x2 and a new
    // wrapper that inverts only green. A request for 0x3 gives 0 and returns the unwrapped source.
    channels ^= m_channels;

    if  (channels == 0)  return  m_source;


    return  new InvertTexture(m_source, channels);
  }

  public
  override
  ColorBuffer                                         Enter           ()
  {
    // The buffer returned by the source is overwritten in place through its Samples array and then
    // returned.
    ColorBuffer                                       result = m_source.Enter();
    long[]                                            values = result.Samples;


    for  (int y=0;  y<result.Height4;  ++y)
    {
      // Offset(y) is the index of the row's first sample, and i then steps by one per pixel along
      // the row.
      int                                             i = result.Offset(y);

      for  (int x=0;  x<result.Width4;  ++x)
      {
        int                                           r;
        int                                           g;
        int                                           b;
        int                                           a;


        r = PackedColor.GetRed16(values[i]);
        g = PackedColor.GetGreen16(values[i]);
        b = PackedColor.GetBlue16(values[i]);
        a = PackedColor.GetAlpha16(values[i]);


        // Channels are 16-bit, so inversion is 65535 minus the value; for example, red 1000
        // becomes 64535.
        if  ((m_channels & 0x1) != 0)  r = 65535 - r;
        if  ((m_channels & 0x2) != 0)  g = 65535 - g;
        if  ((m_channels & 0x4) != 0)  b = 65535 - b;
        if  ((m_channels & 0x8) != 0)  a = 65535 - a;


        values[i] = PackedColor.FromChannels(r, g, b, a);

        ++i;
      }
    }


    return  result;
  }


  internal
  InvertTexture                                       (IScopeNode source, int channels)
  {
    m_source              = source;
    m_channels            = channels;


    // The hash covers the mask and the source, the same two fields Equals compares.
    int                                               hashCode = HashCodeCombiner.MixInt(channels, 784659042);

    hashCode = HashCodeCombiner.CombineObject(source, hashCode);

    m_hashCode = hashCode;
  }
}
