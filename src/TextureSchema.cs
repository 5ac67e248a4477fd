/*
 * Configuration schema for texture nodes. The constructor builds a base type plus one derived
 * ClassType per texture kind, each with its fields, defaults and constraints. Deserialize maps a
 * config value back to a node by testing its type against each of these in turn. The texture
 * classes' ToConfig methods use the same types through the shared Instance, so the field names
 * they write must match those declared here. Types not handled fall through to the base
 * deserializer.
 */
using System;


internal sealed partial class TextureSchema : ConfiguratorObject<IScopeNode>
{
  internal readonly
  ClassType                                           ReferenceSchema;
  internal readonly
  ClassType                                           SymbolOfConstant;
  internal readonly
  ClassType                                           ErrorSchema;
  internal readonly
  ClassType                                           SymbolOfGradient;
  internal readonly
  ClassType                                           EncodeSchema;
  internal readonly
  ClassType                                           SymbolOfInvert;
  internal readonly
  ClassType                                           SymbolOfNormals;
  internal readonly
  ClassType                                           SymbolOfPxb;
  internal readonly
  ClassType                                           SymbolOfSwizzle;
  internal readonly
  ClassType                                           SymbolOfTxb;
  /// <summary>
  /// Base type of all texture kinds. Every other type is built with it, and Schema exposes it.
  /// </summary>
  private readonly
  ClassType                                           m_symbol;

  internal static readonly
  SingletonBase<TextureSchema>                        Instance = new DefaultSingleton<TextureSchema>();

  public
  override
  ConfigType                                          Schema
  {
    get { return  m_symbol; }
  }

  protected
  override
  IScopeNode                                          Deserialize (ConfigValue code)
  {
    ConfigType                                        argk = code.ValueType;

    if  (argk == ReferenceSchema)
    {
      Guid128                                         cs;

      try
      {
        // A missing or malformed guid string does not fail loading; the checker pattern is
        // returned instead.
        cs = Guid128.Parse(code.GetString("guid", false));
      }
      catch  (ParseException)
      {
        return  TextureSource.CheckerPattern;
      }


      // The reference is accepted only when Upper XOR Lower is all ones (-1); any other pair also
      // yields the checker pattern. Only Upper is passed on to AssetReference.
      if  ((cs.Upper ^ cs.Lower) != -1L)  return  TextureSource.CheckerPattern;


      return  new AssetReference(code.GetPath("path", false), cs.Upper);
    }
    if  (argk == SymbolOfConstant)
    {
      long                                            color = PackedColor.BaseColors.GetValue(code, "color");
      bool                                            srgb  = code.GetBool("srgb");


      // FromPackedColor returns shared instances for known values; for example, a color of -1
      // yields the White node.
      return  TextureSource.FromPackedColor(color, srgb);
    }
    if  (argk == ErrorSchema)
    {
      return  TextureSource.CheckerPattern;
    }
    if  (argk == SymbolOfGradient)
    {
      return  TextureSource.GradientPattern;
    }
    if  (argk == EncodeSchema)
    {
      IUnitValue                                      src  = ImageLoader.Configurator.GetValue(code, "source");
      PixelFormat                                     fmt  = PixelFormat.Configurator.GetValue(code, "format");
      bool                                            srgb = code.GetBool("srgb");


      return  TextureSource.FromImage(src, fmt, srgb);
    }
    if  (argk == SymbolOfInvert)
    {
      IScopeNode                                      src = GetValue(code, "source");
      bool                                            red   = code.GetBool("red");
      bool                                            grn   = code.GetBool("green");
      bool                                            blu   = code.GetBool("blue");
      bool                                            alp   = code.GetBool("alpha");


      // The four flags become the InvertTexture bit mask; for example, red and alpha give 1|8 = 9.
      // On an already inverted source, GetChild combines the masks by XOR.
      return  src.GetChild((red ? 1 : 0) | (grn ? 2 : 0) | (blu ? 4 : 0) | (alp ? 8 : 0));
    }
    if  (argk == SymbolOfNormals)
    {
      IScopeNode                                      src = GetValue(code, "source");
      double                                          amt = code.GetNumber("height");


      return  NormalMapper.Create(src, amt);
    }
    if  (argk == SymbolOfPxb)
    {
      PixelFormat                                     fmt = PixelFormat.Configurator.GetValue(code, "format");


      // The embedded bytes stay encoded; EncodedTexture decodes them on each Enter.
      return  new EncodedTexture(ColorBuffer.ExtractEmbeddedData(code.GetChild("source", false)), fmt);
    }
    if  (argk == SymbolOfSwizzle)
    {
      IScopeNode                                      src = GetValue(code, "source");
      int                                             red   = code.GetInt("red");
      int                                             grn   = code.GetInt("green");
      int                                             blu   = code.GetInt("blue");
      int                                             alp   = code.GetInt("alpha");


      // The schema restricts each selector to -5..5, with defaults 1, 2, 3, 4. For TextureSource
      // and TextureBatch, those defaults return the source unchanged via TextureSource.Swizzle.
      return  src.SwizzleChannels(red, grn, blu, alp);
    }
    if  (argk == SymbolOfTxb)
    {
      return  new TexelTexture(SampleLevel.ExtractData(code.GetChild("source", false)));
    }


    return  base.Deserialize(code);
  }

  [Constructor]
  public
  TextureSchema             ()
  {
    // m_symbol must be built before the other types, because each of them is built with it. The
    // Invert, Normals and Swizzle "source" fields also use it as their value type, which lets
    // nodes nest.
    m_symbol          = ClassType.NewBuilder("Tinman.Model.Texture", ResourcePackage.Instance).With().With((IResolverFactory)this).Build();
    // path must be non-null. guid has no constraint here; its format and check value are tested in
    // Deserialize.
    ReferenceSchema   = ClassType.NewBuilder("Tinman.Model.Texture.Cmh", ResourcePackage.Instance).With(m_symbol).With("path", ConfigType.Path, "# != null").With("guid", ConfigType.String, (string)null).Build();
    SymbolOfConstant  = ClassType.NewBuilder("Tinman.Model.Texture.Constant", ResourcePackage.Instance).With(m_symbol).With("color", (INamed)PackedColor.BaseColors, (string)null).With("srgb", ConfigType.Bool, ConfigValue.TrueValue, (string)null).Build();
    ErrorSchema       = ClassType.NewBuilder("Tinman.Model.Texture.Error", ResourcePackage.Instance).With(m_symbol).Build();
    SymbolOfGradient  = ClassType.NewBuilder("Tinman.Model.Texture.Gradient", ResourcePackage.Instance).With(m_symbol).Build();
    // format defaults to the configurator's value for null, which ImageTexture resolves from the
    // image itself; srgb defaults to true.
    EncodeSchema      = ClassType.NewBuilder("Tinman.Model.Texture.Encode", ResourcePackage.Instance).With(m_symbol).With("source", (INamed)ImageLoader.Configurator, "# != null").With("format", (INamed)PixelFormat.Configurator, PixelFormat.Configurator.ToValue(null), (string)null).With("srgb", ConfigType.Bool, ConfigValue.TrueValue, (string)null).Build();
    SymbolOfInvert    = ClassType.NewBuilder("Tinman.Model.Texture.Invert", ResourcePackage.Instance).With(m_symbol).With("source", (ConfigType)m_symbol, "# != null").With("red", ConfigType.Bool, ConfigValue.FalseValue, (string)null).With("green", ConfigType.Bool, ConfigValue.FalseValue, (string)null).With("blue", ConfigType.Bool, ConfigValue.FalseValue, (string)null).With("alpha", ConfigType.Bool, ConfigValue.FalseValue, (string)null).Build();
    // height defaults to 0.01 and must be greater than zero.
    SymbolOfNormals   = ClassType.NewBuilder("Tinman.Model.Texture.Normals", ResourcePackage.Instance).With(m_symbol).With("source", (ConfigType)m_symbol, "# != null").With("height", ConfigType.Number, ConfigValue.NewNumber(0.01), "# > 0").Build();
    SymbolOfPxb       = ClassType.NewBuilder("Tinman.Model.Texture.Pxb", ResourcePackage.Instance).With(m_symbol).With("source", (INamed)ColorBuffer.Cache, "# != null").With("format", (INamed)PixelFormat.Configurator, (string)null).Build();
    SymbolOfSwizzle   = ClassType.NewBuilder("Tinman.Model.Texture.Swizzle", ResourcePackage.Instance).With(m_symbol).With("source", (ConfigType)m_symbol, "# != null").With("red", ConfigType.Number, ConfigValue.NewNumber(1d), "# >= -5 && # <= 5").With("green", ConfigType.Number, ConfigValue.NewNumber(2d), "# >= -5 && # <= 5").With("blue", ConfigType.Number, ConfigValue.NewNumber(3d), "# >= -5 && # <= 5").With("alpha", ConfigType.Number, ConfigValue.NewNumber(4d), "# >= -5 && # <= 5").Build();
    SymbolOfTxb       = ClassType.NewBuilder("Tinman.Model.Texture.Txb", ResourcePackage.Instance).With(m_symbol).With("source", (INamed)SampleLevel.Factory, "# != null").Build();
  }
}
