using System;

/// <summary>
/// Base of the device effects built from a technique (<typeparamref name="T0"/>). The technique
/// describes its shaders to the sink from <see cref="CreateInstance"/> and declares its parameter
/// slots through <see cref="ITableSource"/>; a device subclass turns both into driver objects.
/// Shaders are grouped in sets (passes) with one shader per stage; one pass is active at a time.
/// </summary>
internal abstract class EffectCore<T0> : DisposableBase, IEventSource<T0>, ITableSource where T0 : GraphicsObject2
{
    /// <summary>Stage names in stage order: compute 0, pixel 1, geometry 2, mesh 3, tessellate patch 4, tessellate vertex 5, amplification 6, vertex 7.</summary>
    private static readonly string[] StageNames = { "CS", "PS", "GS", "MS", "TP", "TV", "AS", "VS" };

    private sealed class NameSet : IValueSet<string>
    {
        public readonly ArrayList<string> Items = new ArrayList<string>();
    }

    /// <summary>The technique the effect was built for.</summary>
    protected readonly T0 source;

    /// <summary>Number of shader sets (passes).</summary>
    protected int shaderSetCount;

    /// <summary>The active shader set, or -1.</summary>
    protected int activeShaderSet = -1;

    /// <summary>Number of distinct shaders.</summary>
    protected int shaderCount;

    /// <summary>Number of shader stages per set.</summary>
    protected int shaderTypeCount;

    private readonly EffectGrid<int> shaderTable = new EffectGrid<int>(-1);
    private readonly EffectList<int> shaderTypes = new EffectList<int>(-1);
    private readonly EffectList<FilePath> shaderPaths = new EffectList<FilePath>();
    private readonly ArrayList<ShaderBinding> slots = new ArrayList<ShaderBinding>();
    private readonly NameSet names = new NameSet();
    private int createdShaders;

    protected EffectCore(T0 source)
    {
        this.source = source;
        shaderTypeCount = StageNames.Length;
    }

    public T0 Source => source;

    public int ShaderTypeCount => shaderTypeCount;

    public int ShaderCount => shaderCount;

    public int ShaderSetCount => shaderSetCount;

    public int ActiveShaderSet => activeShaderSet;

    public IValueSet<string> Names => names;

    /// <summary>Number of passes.</summary>
    public int Count => shaderSetCount;

    /// <summary>Number of shader stages a pass can hold.</summary>
    public int Capacity => shaderTypeCount;

    public int SlotCount => slots.Count;

    /// <summary>
    /// Lets the technique describe its shaders and declare its parameter slots.
    /// </summary>
    public void Initialize(int options = 0)
    {
        source.DescribeShaders(CreateInstance(), options);
        source.BindBuffer(this, options);
    }

    /// <summary>Stage number of a stage name such as "VS" or "PS"; -1 when unknown.</summary>
    public static int ParseStage(string name)
    {
        return Array.IndexOf(StageNames, name.Trim().ToUpperInvariant());
    }

    /// <summary>
    /// Adds the shaders of a pass, each given as "STAGE | Name | Module", for example
    /// "PS | Sky.PS_Map | Tinman"; null entries are skipped. <paramref name="source"/> names the caller in errors.
    /// </summary>
    public void AddShaders(string source, int pass, params string[] shaders)
    {
        foreach (string shader in shaders)
        {
            if (shader == null)
            {
                continue;
            }
            string[] parts = shader.Split('|');
            int stage;
            if (parts.Length != 3 || (stage = ParseStage(parts[0])) < 0)
            {
                throw GraphicsException.Create(source, "Malformed shader declaration: " + shader);
            }
            AddShader(pass, stage, FilePath.ParseText(parts[2].Trim()).ChildPath(parts[1].Trim()));
        }
    }

    /// <summary>
    /// Puts the shader at <paramref name="path"/> into stage <paramref name="type"/> of shader set
    /// <paramref name="set"/>. Sets that name the same file for a stage share one shader.
    /// </summary>
    public int AddShader(int set, int type, FilePath path)
    {
        int shader = -1;
        for (int i = 0; i < shaderCount; i++)
        {
            if (shaderTypes.Get(i) == type && Equals(shaderPaths.Get(i), path))
            {
                shader = i;
                break;
            }
        }
        if (shader < 0)
        {
            shader = shaderCount++;
            shaderTypes.Set(shader, type);
            shaderPaths.Set(shader, path);
        }
        shaderTable.Set(set, type, shader);
        shaderSetCount = MathUtil.Max(shaderSetCount, set + 1);
        return shader;
    }

    /// <summary>The shader of a set for a stage, or -1 when the set has none there.</summary>
    protected int GetShaderIndex(int set, int type) => shaderTable.Get(set, type);

    /// <summary>The stage a shader belongs to.</summary>
    protected int GetShaderType(int shader) => shaderTypes.Get(shader);

    /// <summary>Tells whether the set holds a shader for any stage.</summary>
    protected bool HasShaders(int set)
    {
        for (int i = 0; i < shaderTypeCount; i++)
        {
            if (GetShaderIndex(set, i) >= 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Creates the driver shaders added since the last call, from index <paramref name="first"/> on.</summary>
    protected void CreateShaders(int first)
    {
        for (int i = MathUtil.Max(first, createdShaders); i < shaderCount; i++)
        {
            CreateShader(shaderTypes.Get(i), i, shaderPaths.Get(i));
        }
        createdShaders = MathUtil.Max(createdShaders, shaderCount);
    }

    protected ShaderBinding GetParameter(int id) => GetBinding(id);

    public bool Contains(int pass) => pass >= 0 && pass < shaderSetCount && HasShaders(pass);

    /// <summary>Tells whether the technique has parameters changed since its last upload.</summary>
    public bool HasChanged() => source.GetFlags() != 0;

    /// <summary>
    /// Uploads the technique's parameters: to the active pass, or, with no pass active, ahead of the
    /// first selection.
    /// </summary>
    public void Update()
    {
        if (activeShaderSet >= 0)
        {
            UploadChangedParameters();
        }
        else
        {
            PrepareFirstPass();
        }
    }

    /// <summary>Makes a pass active; -1 leaves the effect. False when the pass has no shaders.</summary>
    public bool Select(int pass)
    {
        if (pass < 0)
        {
            if (activeShaderSet >= 0)
            {
                activeShaderSet = -1;
                OnDeactivate();
            }
            return true;
        }
        if (!Contains(pass))
        {
            return false;
        }
        if (activeShaderSet >= 0)
        {
            EndPass();
        }
        activeShaderSet = pass;
        BeginPass();
        return true;
    }

    public int AddSlot(LayerKind kind, string name, int count = 0)
    {
        int id = slots.Count;
        slots.Add(new ShaderBinding(name, kind, id));
        names.Items.Add(name);
        DeclareParameter(id, kind, name, count);
        return id;
    }

    public int FindSlot(string name)
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots.Get(i).name == name)
            {
                return i;
            }
        }
        return -1;
    }

    public ShaderBinding GetBinding(int id) => id < 0 || id >= slots.Count ? null : slots.Get(id);

    /// <summary>One record per slot: its id, name and kind.</summary>
    public TextRecord[] GetRecords()
    {
        TextRecord[] records = new TextRecord[slots.Count];
        for (int i = 0; i < records.Length; i++)
        {
            ShaderBinding slot = slots.Get(i);
            records[i] = new TextRecord(i, slot.name, (int)slot.binding, slot.binding.ToString());
        }
        return records;
    }

    public void SetBuffer(int slot, int index, IGridBuffer value) => SetReferenceParameter(slot, index, value);

    public void SetFloat(int slot, int index, float value) => SetFloatParameter(slot, index, value);

    public void SetInt(int slot, int index, int value) => SetIntParameter(slot, index, value);

    public void SetMatrix4(int slot, int index, Matrix4 value) => SetMatrix3x2Parameter(slot, index, value);

    public void SetAffine(int slot, int index, AffineMatrix value) => SetMatrix3x3Parameter(slot, index, value);

    public void SetBlend(int slot, int index, BlendMode value) => SetMatrix4x4Parameter(slot, index, value);

    public void SetBlendAlpha(int slot, int index, BlendMode value) => SetMatrix3x4Parameter(slot, index, value);

    public void SetTexture(int slot, int index, IGridSlice value) => SetObjectParameter(slot, index, value);

    public void SetTexture(int slot, int index, IRasterNode value) => SetObjectParameter(slot, index, value);

    public void ClearSlot(int slot, int index) => ClearParameter(slot, index);

    public bool IsSet(int slot, int pass) => IsResourceUsed(slot, pass);

    public void SetVector2(int slot, int index, Vector2f value) => SetVector2Parameter(slot, index, value);

    public void SetVector3(int slot, int index, Vector32 value) => SetVector3Parameter(slot, index, value);

    public void SetVector4(int slot, int index, FloatVector4 value) => SetVector4Parameter(slot, index, value);

    void IDescribable.Accept(ErrorCollector errors) => ReportUnusedResources(errors);

    /// <summary>Reports declared objects no pass uses; the base declares none.</summary>
    public virtual void ReportUnusedResources(ErrorCollector result)
    {
    }

    public abstract void SetReferenceParameter(int id, int index, IGridBuffer value);

    public abstract void SetFloatParameter(int id, int index, float value);

    public abstract void SetIntParameter(int id, int index, int value);

    public abstract void SetMatrix3x2Parameter(int id, int index, Matrix4 value);

    public abstract void SetMatrix3x3Parameter(int id, int index, AffineMatrix value);

    public abstract void SetMatrix3x4Parameter(int id, int index, BlendMode value);

    public abstract void SetMatrix4x4Parameter(int id, int index, BlendMode value);

    public abstract void SetObjectParameter(int id, int index, IGridSlice value);

    public abstract void SetObjectParameter(int id, int index, IRasterNode value);

    public abstract void ClearParameter(int id, int index);

    public abstract bool IsResourceUsed(int id, int pass);

    public abstract void SetVector2Parameter(int id, int index, Vector2f value);

    public abstract void SetVector3Parameter(int id, int index, Vector32 value);

    public abstract void SetVector4Parameter(int id, int index, FloatVector4 value);

    /// <summary>The sink the technique describes its shaders, samplers and attributes to.</summary>
    protected abstract ILogSink CreateInstance();

    /// <summary>Next stage of a stage walk; -1, -2 and -3 start the walks, -1 ends one.</summary>
    protected abstract int NextPassIndex(int stage);

    /// <summary>Binds parameter slot <paramref name="id"/> to the shader variable or resource <paramref name="name"/>.</summary>
    protected abstract void DeclareParameter(int id, LayerKind kind, string name, int arraySize);

    /// <summary>Creates the driver shader <paramref name="shader"/> of stage <paramref name="type"/> from its file.</summary>
    protected abstract void CreateShader(int type, int shader, FilePath path);

    /// <summary>Uploads changed parameters while a pass is active.</summary>
    protected abstract void UploadChangedParameters();

    /// <summary>Prepares the effect before its first pass is selected.</summary>
    protected abstract void PrepareFirstPass();

    /// <summary>Binds the newly active pass.</summary>
    protected abstract void BeginPass();

    /// <summary>Leaves the active pass for another one.</summary>
    protected abstract void EndPass();

    /// <summary>Leaves the effect: no pass stays bound.</summary>
    protected abstract void OnDeactivate();
}
