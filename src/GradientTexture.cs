/*
 * Procedural 512x512 noise texture made to tile across its edges. Enter samples a vector gradient
 * function for red, green and blue, and a scalar function at four times the coordinates for alpha.
 * It normalises each channel with statistics gathered in one Range per channel and packs the
 * floats into pixels. It then cross-fades the left and right bands and the top and bottom bands
 * with the pixels on the mirrored side. Equality is by type with a fixed hash, and
 * CreateTextureBuffer builds its level with the flag false instead of the base default true.
 */
using System;


internal sealed class GradientTexture : TextureSource
{
  public
  override
  ConfigValue                                         ToConfig         ()
  {
    return  TextureSchema.Instance.GetInstance().SymbolOfGradient.GetPrototype().NewInstance().Resolve(this);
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
    return  other is GradientTexture;
  }

  public
  override
  int                                                 GetHashCode     ()
  {
    return  1483486160;
  }

  public
  override
  ColorBuffer                                         Enter           ()
  {
    const
    int                                               Size = 512;



    ColorBuffer                                       result = ColorBuffer.Create(Size, Size);
    IVectorFunction                                   noise = VectorFunction.Gradient;
    IScalarFunction                                   noise2 = ScalarNodeBase.Variable;

    // Holds four floats per pixel at result.Offset(x, y) * 4 + channel. The filling, normalising
    // and packing loops all use this indexing.
    float[]                                           values = new float[result.Width4 * result.Height4 * 4];
    Range[]                                           scores = new Range[4];

    scores[0] = Range.Empty;
    scores[1] = Range.Empty;
    scores[2] = Range.Empty;
    scores[3] = Range.Empty;


    for  (int y=0;  y<result.Height4;  ++y)  for  (int x=0;  x<result.Height4;  ++x)
    {
      // Maps pixel centers into the range 0 to 2. With a width of 512, x=0 gives u = 1/512 ≈ 0.002
      // and x=511 gives u = 1023/512 ≈ 1.998.
      double                                          u = 2d * (x + 0.5) / result.Width4;
      double                                          w = 2d * (y + 0.5) / result.Height4;
      Vector3                                         v = ((INumericValue<Vector3>)noise).Evaluate(u, w, 1d);

      for  (int n=0;  n<4;  ++n)
      {
        double                                        value;


        switch  (n)
        {
          case  0:   value = v.X;  break;
          case  1:   value = v.Y;  break;
          case  2:   value = v.Z;  break;
          default:   value = ((INumericValue<double>)noise2).Evaluate(4d * u, 4d * w, 2d);  break;
        }


        int                                           index = result.Offset(x, y) * 4 + n;

        values[index] = (float)value;

        // Each channel's Range accumulates all its samples, so Mean and Variance are available to
        // the pass below.
        scores[n] = scores[n].Add(values[index]);
      }
    }


    for  (int i=0;  i<values.Length;  i += 4)  for  (int n=0;  n<4;  ++n)
    {
      // This pass runs only after every sample has been gathered, because the statistics must be
      // complete. Channel n of each pixel has scores[n].Mean subtracted and is then divided by
      // scores[n].Variance.
      values[i + n] = (values[i + n] -  scores[n].Mean) / scores[n].Variance;
    }


    for  (int y=0;  y<result.Height4;  ++y)    for  (int x=0;  x<result.Height4;  ++x)
    {
      int                                             z = result.Offset(x, y) * 4;


      result.SetPixel(x, y, PackedColor.FromFloats(values[z], values[z+1], values[z+2], values[z+3]));
    }


    // pony is the width of the blend band, a quarter of Width4. When Width4 is 512, the band is
    // 128 columns.
    int                                               pony = result.Width4 / 4;

    for  (int x=0;  x<pony;  ++x)  for  (int y=0;  y<result.Height4;  ++y)
    {
      int                                             mx = result.Width4 - 1 - x;
      long                                            cj;
      long                                            rm;

      cj = result.GetPixel(x, y);
      rm = result.GetPixel(mx, y);

      // Both pixels are read before either is written, so each blend uses the original pair. The
      // left pixel's weight rises through SmoothStep from (0.5/128) at x=0 to 1 at the band's
      // inner end. The mirrored column mx is at least 384, beyond pony, so its clamped weight is
      // always 1.
      result.SetPixel(x,  y, PackedColor.LerpPrecise(rm, cj, MathUtil.SmoothStep(MathUtil.Clamp((x + 0.5) / pony, 0d, 1d))));
      result.SetPixel(mx, y, PackedColor.LerpPrecise(cj, rm, MathUtil.SmoothStep(MathUtil.Clamp((mx + 0.5) / pony, 0d, 1d))));
    }


    for  (int y=0;  y<pony;  ++y)  for  (int x=0;  x<result.Width4;  ++x)
    {
      int                                             my = result.Height4 - 1 - y;
      long                                            rg;
      long                                            gr;

      rg = result.GetPixel(x, y);
      gr = result.GetPixel(x, my);

      // This vertical pass uses a plain clamped linear weight without SmoothStep. It runs after
      // the horizontal pass, so it blends pixels that were already cross-faded.
      result.SetPixel(x,  y,  PackedColor.LerpPrecise(gr, rg, MathUtil.Clamp((y + 0.5) / pony, 0d, 1d)));
      result.SetPixel(x,  my, PackedColor.LerpPrecise(rg, gr, MathUtil.Clamp((my + 0.5) / pony, 0d, 1d)));
    }


    return  result;
  }

  public
  override
  SampleLevel                                         CreateTextureBuffer ()
  {
    return  this.CreateBuffer(Format, false);
  }

  public
  GradientTexture                                     ()
  {
  }
}
