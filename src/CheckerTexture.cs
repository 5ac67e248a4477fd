/// <summary>
/// Procedural 128x128 placeholder texture. Enter fills a grid of 32-pixel squares in two
/// alternating packed colors, then draws outline rectangles, a small corner block and the text
/// "[X]" over them. The class has no fields, so Equals treats every CheckerTexture as equal and all
/// share one fixed hash code. ToConfig writes it out as an instance of the schema's ErrorSchema
/// type.
/// </summary>
internal sealed class CheckerTexture : TextureSource
{
  public
  override
  ConfigValue                                         ToConfig        ()
  {
    return  TextureSchema.Instance.GetInstance().ErrorSchema.GetPrototype().NewInstance().Resolve(this);
  }

  public
  override
  PixelFormat                                         Format
  {
    get { return  PixelFormat.Opaque; }
  }

  public
  override
  bool                                                Equals          (IComparableKey other)
  {
    return  other is CheckerTexture;
  }

  public
  override
  int                                                 GetHashCode     ()
  {
    return  1263356553;
  }

  public
  override
  ColorBuffer                                         Enter           ()
  {
    ColorBuffer                                       result = ColorBuffer.Create(128, 128);

    for  (int by=0;  by<128;  by += 32)  for  (int bx=0;  bx<128;  bx+=32)
    {
      // (bx ^ by) & 32 is zero when the block column and row indices have the same parity. For
      // example, bx=32, by=32 gives 0 and the first color, while bx=32, by=0 gives 32 and the
      // second color. The first color is the value TextureSource names RedOpaque.
      result.FillRect(bx, by, 32, 32, ((bx^by) & 32) == 0 ? unchecked((long)0xFFFFFFFF00000000L) : unchecked((long)0xFFFF421800000000L));
    }


    // The rectangles and text are drawn after the fill, so they overwrite the square edges where
    // they overlap. Their call order decides which color wins on shared pixels.
    result.DrawRect (0,   0,   128, 128, unchecked((long)0xFFFF000000000000L));
    result.DrawRect (0,   0,     5,   5, unchecked((long)0xFFFF000000000000L));
    result.DrawRect (2,   2,   124, 124, unchecked((long)0xFFFF000000000000L));
    result.FillRect (1,   1,     3,   3, -1L);
    result.DrawRect (1,   1,   126, 126, -1L);
    result.DrawText ("[X]",    51, 57, -1L, 0L, unchecked((long)0xFFFF000000000000L));

    return  result;
  }

  public
  CheckerTexture                                      ()
  {
  }
}
