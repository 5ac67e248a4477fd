// Stand-in for the graphics device: no driver, effects keep their shaders and parameters in memory.
using System.Collections.Generic;

/// <summary>
/// An effect of the stand-in device: the shader files per pass and stage, the defines, samplers
/// and vertex attributes the technique describes, and the parameter values set, kept by slot and
/// element. Nothing is compiled.
/// </summary>
internal class StandInEffect<T0> : EffectCore<T0> where T0 : GraphicsObject2
{
    private readonly Dictionary<long, object> values = new Dictionary<long, object>();
    private readonly Dictionary<int, FilePath> shaders = new Dictionary<int, FilePath>();
    internal readonly Dictionary<string, bool> Defines = new Dictionary<string, bool>();
    internal readonly List<string> Samplers = new List<string>();
    internal readonly List<string> Attributes = new List<string>();
    internal readonly List<string> ConstantBuffers = new List<string>();

    public StandInEffect(T0 technique) : base(technique)
    {
    }

    /// <summary>The value last set to the element of the slot, or null.</summary>
    public object GetValue(int slot, int index = 0)
    {
        object value;
        return values.TryGetValue(Key(slot, index), out value) ? value : null;
    }

    /// <summary>The file of the shader of a pass for a stage ("VS", "PS" …), or null.</summary>
    public FilePath GetShader(int pass, string stage)
    {
        FilePath path;
        return shaders.TryGetValue(GetShaderIndex(pass, ParseStage(stage)), out path) ? path : null;
    }

    internal void AddPass(int pass)
    {
        shaderSetCount = MathUtil.Max(shaderSetCount, pass + 1);
    }

    /// <summary>Takes the technique's shader description and makes its shaders.</summary>
    internal void Build()
    {
        Initialize();
        CreateShaders(0);
    }

    private static long Key(int slot, int index) => ((long)slot << 32) | (uint)index;

    private void Set(int slot, int index, object value) => values[Key(slot, index)] = value;

    public override void SetReferenceParameter(int id, int index, IGridBuffer value) => Set(id, index, value);

    public override void SetFloatParameter(int id, int index, float value) => Set(id, index, value);

    public override void SetIntParameter(int id, int index, int value) => Set(id, index, value);

    public override void SetMatrix3x2Parameter(int id, int index, Matrix4 value) => Set(id, index, value);

    public override void SetMatrix3x3Parameter(int id, int index, AffineMatrix value) => Set(id, index, value);

    public override void SetMatrix3x4Parameter(int id, int index, BlendMode value) => Set(id, index, value);

    public override void SetMatrix4x4Parameter(int id, int index, BlendMode value) => Set(id, index, value);

    public override void SetObjectParameter(int id, int index, IGridSlice value) => Set(id, index, value);

    public override void SetObjectParameter(int id, int index, IRasterNode value) => Set(id, index, value);

    public override void SetVector2Parameter(int id, int index, Vector2f value) => Set(id, index, value);

    public override void SetVector3Parameter(int id, int index, Vector32 value) => Set(id, index, value);

    public override void SetVector4Parameter(int id, int index, FloatVector4 value) => Set(id, index, value);

    public override void ClearParameter(int id, int index) => values.Remove(Key(id, index));

    /// <summary>With no shader code to reflect on, a declared slot counts as used by every pass.</summary>
    public override bool IsResourceUsed(int id, int pass) => Contains(pass) && GetBinding(id) != null;

    protected override ILogSink CreateInstance() => new StandInShaderSink<T0>(this);

    /// <summary>Walks the stages of the active pass that hold a shader, in stage order.</summary>
    protected override int NextPassIndex(int stage)
    {
        for (int next = stage < 0 ? 0 : stage + 1; next < shaderTypeCount && activeShaderSet >= 0; next++)
        {
            if (GetShaderIndex(activeShaderSet, next) >= 0)
            {
                return next;
            }
        }
        return -1;
    }

    protected override void DeclareParameter(int id, LayerKind kind, string name, int arraySize)
    {
    }

    protected override void CreateShader(int type, int shader, FilePath path) => shaders[shader] = path;

    /// <summary>Uploads the technique's changed parameters into the slots.</summary>
    protected override void UploadChangedParameters()
    {
        source.Upload(this, false);
        source.SetAllFlags(false);
    }

    /// <summary>Uploads every parameter ahead of the first pass.</summary>
    protected override void PrepareFirstPass()
    {
        source.Upload(this, true);
        source.SetAllFlags(false);
    }

    /// <summary>The pass takes the parameters as they are now.</summary>
    protected override void BeginPass()
    {
        UploadChangedParameters();
    }

    protected override void EndPass()
    {
    }

    protected override void OnDeactivate()
    {
    }

    /// <summary>The stand-in effect of the technique, of the kind the callers cast it to.</summary>
    public static IItemSource2 Create(GraphicsObject2 technique)
    {
        IItemSource2 effect;
        if (technique is ProcessEffect process)
        {
            StandInPostFilter filter = new StandInPostFilter(process);
            filter.Build();
            effect = filter;
        }
        else if (technique is RendererTechnique renderer)
        {
            StandInRenderSession session = new StandInRenderSession(renderer);
            session.Build();
            effect = session;
        }
        else if (technique is TerrainTechnique terrain)
        {
            StandInTerrainEffect stream = new StandInTerrainEffect(terrain);
            stream.Build();
            effect = stream;
        }
        else
        {
            StandInEffect<GraphicsObject2> other = new StandInEffect<GraphicsObject2>(technique);
            other.Build();
            effect = other;
        }
        return effect;
    }
}

/// <summary>The post filter of the stand-in device.</summary>
internal sealed class StandInPostFilter : StandInEffect<ProcessEffect>, PostFilter
{
    public StandInPostFilter(ProcessEffect technique) : base(technique)
    {
    }

    public bool IsBegun { get; private set; }

    public void Begin()
    {
        IsBegun = true;
    }

    public void End()
    {
        Select(-1);
        IsBegun = false;
    }
}

/// <summary>The debug-geometry effect of the stand-in device.</summary>
internal sealed class StandInRenderSession : StandInEffect<RendererTechnique>, RenderSession
{
    public StandInRenderSession(RendererTechnique technique) : base(technique)
    {
    }
}

/// <summary>The terrain effect of the stand-in device.</summary>
internal sealed class StandInTerrainEffect : StandInEffect<TerrainTechnique>, IStreamSource
{
    public StandInTerrainEffect(TerrainTechnique technique) : base(technique)
    {
    }

    public Edge2 Edge => Source.Level;
}

/// <summary>What a technique describes its shaders to: the stand-in effect's passes, shader files, defines, samplers and attributes.</summary>
internal sealed class StandInShaderSink<T0> : ILogSink where T0 : GraphicsObject2
{
    private readonly StandInEffect<T0> effect;

    public StandInShaderSink(StandInEffect<T0> effect)
    {
        this.effect = effect;
    }

    public void AddConstantBuffer(string name) => effect.ConstantBuffers.Add(name);

    public void Reset() => effect.Defines.Clear();

    public void AddPass(int pass) => effect.AddPass(pass);

    /// <summary>Each shader is "STAGE | Name | Module"; null entries are skipped.</summary>
    public void AddShaders(int pass, string shader1 = null, string shader2 = null, string shader3 = null, string shader4 = null, string shader5 = null)
    {
        effect.AddShaders("StandInEffect.AddShaders", pass, shader1, shader2, shader3, shader4, shader5);
    }

    public void AddDefine(string name, bool value = false) => effect.Defines[name] = value;

    public void AddSampler(string name, string sampler = null) => effect.Samplers.Add(name);

    public void AddVertexAttribute(string name, int location, Direction2 semantic, int start = 0, int count = 1) => effect.Attributes.Add(name);
}
