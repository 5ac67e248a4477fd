internal abstract partial class ShaderEffectBase : ILogSink
{
  /// <summary>
  /// Shaders, passes and constant buffers go into tree-based collections built with a comparer,
  /// while definitions and vertex attributes are array lists filled in call order.
  /// </summary>
  private readonly IArrayList<string> _constantBuffers;
  private readonly IArrayList<ShaderEntry> _shaders;
  private readonly IArrayList<int> _passes;
  private readonly IIndexedList<ShaderDefinition> _definitions;
  private readonly IPairDeque<ShaderSpec, int> _shaderIndices;
  private readonly IIndexedList<VertexAttributeBinding> _vertexAttributes;

  protected abstract string EffectName
  {
    get;
  }

  protected abstract void SetResourceName(string name);

  protected abstract void AddIncludeFile(string path);

  protected abstract void SetPassFlags(int pass, FieldFlags flags);

  protected abstract void SetSampler(string name, MaskFlags slot, string texture);

  protected abstract int MapPassIndex(int pass);

  protected abstract void DeclareVertexAttribute(string name, int stream, Direction2 format, int offset, int count);

  public void AddConstantBuffer(string name)
  {
    _constantBuffers.Add(name);
  }

  public void AddPass(int pass)
  {
    _passes.Add(pass);
  }

  /// <summary>
  /// Each non-null argument is parsed and added for the same pass, and null ones are skipped, so
  /// callers pass only the stages they use; a malformed string throws from ParseShaderSpec during
  /// this call.
  /// </summary>
  public void AddShaders(int pass, string first = null, string second = null, string third = null, string fourth = null, string fifth = null)
  {
    if (first != null)
    {
      AddShader(pass, first);
    }
    if (second != null)
    {
      AddShader(pass, second);
    }
    if (third != null)
    {
      AddShader(pass, third);
    }
    if (fourth != null)
    {
      AddShader(pass, fourth);
    }
    if (fifth != null)
    {
      AddShader(pass, fifth);
    }
  }

  /// <summary>
  /// A define is stored as kind 0 and an undefine as kind -1, both with a null value.
  /// </summary>
  public void AddDefine(string name, bool undefine = false)
  {
    _definitions.Add(new ShaderDefinition(undefine ? -1 : 0, name, null));
  }

  /// <summary>
  /// Samplers share the definitions list as kind 1, with the texture name as the value.
  /// </summary>
  public void AddSampler(string name, string texture = null)
  {
    _definitions.Add(new ShaderDefinition(1, name, texture));
  }

  [Hook]
  public void AddVertexAttribute(string name, int stream, Direction2 format, int offset = 0, int count = 1)
  {
    _vertexAttributes.Add(new VertexAttributeBinding(name, stream, format, offset, count));
  }

  protected ShaderEffectBase(EffectHost host)
  {
    _host = host;
    _constantBuffers = new OrderedTreeSet<string>(StringUtil.OrdinalComparer, 12);
    _shaders = new OrderedTreeSet<ShaderEntry>(new Comparison2<ShaderEntry>(DefaultComparers<ShaderEntry>.Default), 12);
    _passes = new OrderedTreeSet<int>(ArrayUtil.IntComparer, 12);
    _definitions = new ArrayList<ShaderDefinition>(12);
    _shaderIndices = new RankedTreeMap<ShaderSpec, int>(new Comparison2<ShaderSpec>(DefaultComparers<ShaderSpec>.Default), 12);
    _vertexAttributes = new ArrayList<VertexAttributeBinding>(12);
  }

  private static GraphicsException CreateShaderException(string source, ShaderSpec spec, string detail)
  {
    return GraphicsException.Create(source, TextBuilder.CreateEncoder("Failed to create shader: # (#)").Arg2(spec.ToString(), null).Arg1(detail, null));
  }

  [HotPath]
  internal static ShaderSpec ParseShaderSpec(string spec)
  {
    // stage stays -1 both when parsing fails and when the type label matches none of the six
    // codes, and either way the method throws below.
    int stage = -1;
    string name = null;
    string directory = null;

    try
    {
      NameSyntax syntax = ParserExtensions.ParseToTree(ShaderGrammar.GetInstance().GetStartSymbol(), spec);
      // The type label picks stage 0..5 in the same order as ShaderSpec.ToString, the middle part
      // gives the name and the last part the directory; "PS | Model.PS_Pixel | Tinman" gives stage
      // 4.
      string type = syntax.First.Label;

      if (type == "VS")
      {
        stage = 0;
      }
      else if (type == "TP")
      {
        stage = 1;
      }
      else if (type == "TV")
      {
        stage = 2;
      }
      else if (type == "GS")
      {
        stage = 3;
      }
      else if (type == "PS")
      {
        stage = 4;
      }
      else if (type == "CS")
      {
        stage = 5;
      }

      name = syntax.Middle.TextOf(spec);
      directory = syntax.Last.TextOf(spec);
    }
    catch (ParseException)
    {
      stage = -1;
    }
    if (stage < 0)
    {
      throw GraphicsException.Create("RenderEffectComponents.Parse", TextBuilder.Concat("Malformed shader specification: ", spec));
    }

    return new ShaderSpec(directory, name, stage);
  }

  [Configure]
  private static Grammar CreateGrammar()
  {
    // A name is one or more ids made of letters, digits, "_" or "-" joined by dots, while the
    // directory is a single id with no dots; the type must be one of the six two-letter codes.
    return Grammar.Parse("\r\nchar   := 'a'..'z' | 'A'..'Z' | '0'..'9' | '_' | '-' ;\r\nid     := char+ ;\r\nname   := id .. # '.' # ;\r\ntype   := { VS : 'VS' } | { TP : 'TP' } | { TV : 'TV' } | { GS : 'GS' } | { PS : 'PS' } | { CS : 'CS' } ;\r\nshader := # type # '|' # { NAME : name } # '|' # { DIR : id } # ;\r\n\r\n").Select("shader").Select((ISymbolSet<GrammarSymbol>)null);
  }

  private void AddShader(int pass, string spec)
  {
    // Parsing happens when the shader is added, so a bad spec fails here rather than when the
    // shader is used.
    _shaders.Add(new ShaderEntry(pass, ParseShaderSpec(spec)));
  }

  /// <summary>
  /// Holds the grammar built by CreateGrammar, which ParseShaderSpec fetches through GetInstance on
  /// each call.
  /// </summary>
  internal static readonly SingletonBase<Grammar> ShaderGrammar = new FactorySingleton<Grammar>(new FactoryMethod<Grammar>(CreateGrammar));
}
