/// <summary>
/// Fallback texture whose pixels come from a built-in encoded SampleLevel; the checker pattern is
/// substituted when that data cannot be unlocked. Enter reads the level via CreateTextureBuffer and
/// copies it into a new ColorBuffer. ToConfig yields an empty value, and equality is by reference
/// only.
/// </summary>
internal sealed class ErrorTexture : TextureSource
{
  public
  override
  ConfigValue                                         ToConfig        ()
  {
    return  ConfigValue.EmptyValue;
  }

  public
  override
  PixelFormat                                         Format
  {
    get { return  PixelFormat.Packed; }
  }

  public
  override
  bool                                                Equals          (IComparableKey other)
  {
    return  other == this;
  }

  public
  override
  int                                                 GetHashCode     ()
  {
    return  2033559486;
  }

  public
  override
  ColorBuffer                                         Enter           ()
  {
    SampleLevel                                       level = CreateTextureBuffer();
    ColorBuffer                                       result;


    try
    {
      result = ColorBuffer.Create(level.Width, level.Height);

      level.WriteRegion(result, 0, 0);
    }
    finally
    {
      // The level is disposed in finally, so it is released even if creating the buffer or
      // WriteRegion throws.
      level.Dispose();
    }


    return  result;
  }

  public
  override
  SampleLevel                                         CreateTextureBuffer ()
  {
    try
    {
      return  SampleLevel.Read(MemoryDataStream.FromBytes(LicenceDomain.Instance.UnlockInt8s(151)), true);
    }
    catch  (LicenceException)
    {
      // A LicenceException during unlocking does not propagate; the checker texture's buffer is
      // returned instead.
      return  TextureSource.CheckerPattern.CreateTextureBuffer();
    }
  }

  public
  ErrorTexture                                        ()
  {
  }
}
