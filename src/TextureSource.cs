/*
 * Abstract base for texture nodes, with shared preset color nodes and static factories. Subclasses
 * supply Enter, which produces a ColorBuffer. The base turns that buffer into a SampleLevel
 * (CreateBuffer), a device buffer (Create), a loader (CreateLoader) or a SignedIntRaster (Render).
 * Inversion and swizzling wrap the node in InvertTexture or ChannelRemapTexture unless the request
 * is the identity. FromPackedColor returns the shared preset for known values, so equal colors
 * reuse one node.
 */
using System;


internal abstract class TextureSource : IScopeNode, IStyleRef, IComparableKey, IEquatable<IComparableKey>, IFactory
{
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   BlackOpaque      = new ColorTexture(unchecked((long)0xFFFF000000000000L), true);
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   BlueOpaque       = new ColorTexture(unchecked((long)0xFFFF00000000FFFFL), true);
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   GrayOpaque       = new ColorTexture(unchecked((long)0xFFFF0000FFFFFFFFL), true);
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   MidGray          = new ColorTexture(PackedColor.FromFloats(0.5f, 0.5f, 0.5f, 1f), false);
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   CheckerPattern   = new CheckerTexture();
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   GradientPattern  = new GradientTexture();
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   MagentaOpaque    = new ColorTexture(unchecked((long)0xFFFF0000FFFF0000L), true);
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   ErrorPattern     = new ErrorTexture();
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   GreenOpaque      = new ColorTexture(unchecked((long)0xFFFFFFFF0000FFFFL), true);
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   TintHigh         = new ColorTexture(PackedColor.FromChannels(32767, 65535, 32767, 65535), false);
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   TintLow          = new ColorTexture(PackedColor.FromChannels(32767, 32767, 65535, 65535), false);
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   RedOpaque        = new ColorTexture(unchecked((long)0xFFFFFFFF00000000L), true);
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   White            = new ColorTexture(-1L, true);
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   HighChannelsOnly = new ColorTexture(unchecked((long)0xFFFFFFFFFFFF0000L), true);
  /// <summary>The texture descriptor.</summary>
  public static readonly IScopeNode                   Zero             = new ColorTexture(0L, true);

  public
  abstract
  ConfigValue                                         ToConfig        ();

  public
  abstract
  bool                                                Equals          (IComparableKey other);

  public
  abstract
  ColorBuffer                                         Enter           ();

  public
  static  IBinder<IScopeNode>                         Schema
  {
    get { return  TextureSchema.Instance.GetInstance(); }
  }

  public
  bool                                                IsStreamed
  {
    get { return  true; }
  }

  public
  virtual
  PixelFormat                                         Format
  {
    // Null means the node has no fixed format; CreateBuffer then derives one from the
    // ColorBuffer's own format.
    get { return  null; }
  }

  [Factory]
  [Configure]
  public
  static  IScopeBlock                                 CreateTileBatch  (PixelFormat a, int x, int y, int z=0, int layers=1, bool linear=true)
  {
    SampleLevel[]                                     c = new SampleLevel[layers];


    for  (int d=0;  d<c.Length;  ++d)
    {
      // Every layer gets the same format, size and third argument and is flagged with linear, so
      // the resulting TextureBatch has matching layers.
      c[d] = a.CreateLevel(x, y, z);
      c[d].Flag = linear;
    }


    return  new TextureBatch(c);
  }

  [Factory]
  public
  static  IScopeNode                                  FromPackedColor  (long a, bool b=true)
  {
    switch  (a)
    {
      case  unchecked((long)0xFFFF000000000000L):  return  BlackOpaque;
      case  unchecked((long)0xFFFF00000000FFFFL):  return  BlueOpaque;
      case  unchecked((long)0xFFFF0000FFFFFFFFL):  return  GrayOpaque;
      case  unchecked((long)0xFFFF0000FFFF0000L):  return  MagentaOpaque;
      case  unchecked((long)0xFFFFFFFF0000FFFFL):  return  GreenOpaque;
      case  unchecked((long)0xFFFFFFFF00000000L):  return  RedOpaque;
      case  -1L:                                   return  White;
      case  unchecked((long)0xFFFFFFFFFFFF0000L):  return  HighChannelsOnly;
      case  0L:                                    return  Zero;
    }


    // Any other value gets a new ColorTexture carrying the b flag. The presets above are returned
    // regardless of b; for example, FromPackedColor(-1, false) still returns White.
    return  new ColorTexture(a, b);
  }

  [Factory]
  public
  static  IScopeNode                                  FromResource     (FilePath a, PixelFormat b=null, bool x=true)
  {
    // When x is true the loaded image is scaled by -2.2, otherwise by 1, before being wrapped. The
    // same x is stored as the srgb flag.
    return  new ImageTexture(ImageLoader.Load(a, (ImageDefaults)null, true).CreateFromScale(x ? -2.2 : 1d), b, x);
  }

  [Factory]
  public
  static  IScopeNode                                  FromImage        (IUnitValue a, PixelFormat b=null, bool x=true)
  {
    return  new ImageTexture(a, b, x);
  }

  public
  static  IComparableKey                              Combine          (IScopeNode[] a)
  {
    return  new TextureArray(a);
  }

  public
  virtual
  IGridCell                                           Create          (RenderContext context)
  {
    // The level is needed only for the upload and is disposed once Allocate returns or throws.
    SampleLevel                                       level = CreateTextureBuffer();

    try
    {
      return  BufferFactoryExtensions.Allocate(context.Device.BufferFactory, level, true);
    }
    finally
    {
      level.Dispose();
    }
  }

  public
  virtual
  IScopeNode                                          GetChild        (int channels)
  {
    return  WithInversion(this, channels);
  }

  public
  ResolvedTexture                                     CreateLoader    ()
  {
    return  BufferArray.Wrap(CreateTextureBuffer());
  }

  public
  virtual
  SignedIntRaster                                     Resolve         (ColorMapping mapping)
  {
    return  Render(this, mapping);
  }

  public
  virtual
  SampleLevel                                         CreateTextureBuffer ()
  {
    return  this.CreateBuffer(Format, true);
  }

  public
  IScopeNode                                          SwizzleChannels (int red, int green, int blue, int alpha)
  {
    return  Swizzle(this, red, green, blue, alpha);
  }

  [Configure]
  protected
  SampleLevel                                         CreateBuffer    (PixelFormat a, bool b)
  {
    ColorBuffer                                       x = Enter();
    PixelFormat                                       y;


    // For example, CheckerTexture's Opaque format is used as given. ErrorTexture and a subclass
    // leaving Format null get PixelFormat.FromFormat of the buffer's format instead.
    if  (a == null)  y = PixelFormat.FromFormat(x.Format);
    else             y = a;


    SampleLevel                                       level = y.CreateLevel(x.Width4, x.Height4, 0);

    // b becomes the level flag, the same flag TextureBatch exposes as Premultiplied.
    // CreateTextureBuffer passes true, while GradientTexture and NormalsTexture pass false.
    level.Flag = b;
    level.CopyRegion(x, default(PlanTier));

    return  level;
  }

  internal
  static  IScopeNode                                  WithInversion   (IScopeNode source, int channels)
  {
    // Keeps only the four channel bits. A zero mask returns the source itself; for example, 16
    // becomes 0.
    channels &= 15;

    if  (channels == 0)  return  source;


    return  new InvertTexture(source, channels);
  }

  internal
  static  SignedIntRaster                             Render          (IScopeNode source, ColorMapping mapping)
  {
    ColorBuffer                                       pixels = source.Enter();
    SignedIntRaster                                   raster = SignedIntRaster.Create(pixels.Width4, pixels.Height4);


    raster.ColorMap = mapping;
    RasterExtensions2.ReadAll(raster, RasterExtensions2.OpenCursor(pixels));

    return  raster;
  }

  internal
  static  IScopeNode                                  Swizzle         (IScopeNode source, int x=1, int y=2, int z=3, int w=4)
  {
    // 1, 2, 3, 4 is the identity order and also the schema defaults, so no wrapper is created for
    // it.
    if  (x == 1 && y == 2 && z == 3 && w == 4)  return  source;


    return  new ChannelRemapTexture(source, x, y, z, w);
  }

  protected
  TextureSource                                       ()
  {
  }
}
