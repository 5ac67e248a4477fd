/// <summary>
/// The state tables of the Direct3D-style effect and the driver hooks a device subclass provides.
/// State objects (blend <typeparamref name="T1"/>, depth/stencil <typeparamref name="T2"/>,
/// rasterizer <typeparamref name="T3"/>, sampler <typeparamref name="T4"/>) are made once per key.
/// </summary>
abstract partial class EffectBase<T0, T1, T2, T3, T4>
{
    protected int blendStateCount;
    protected int constantBufferCount;
    protected int depthStencilStateCount;
    protected int rasterizerStateCount;
    protected int samplerStateCount;
    protected int shaderResourceCount;
    protected int unorderedAccessCount;
    protected bool resetPending;

    /// <summary>State id per state key (see MakeStateKey).</summary>
    protected ConfigHashMap<int, int> stateIndices = new ConfigHashMap<int, int>(16);

    /// <summary>Constant buffer layouts by name, merged over all shaders.</summary>
    protected ConfigHashMap<string, ConstantBuffer> constantBuffers = new ConfigHashMap<string, ConstantBuffer>(8);

    /// <summary>Reflection of each shader, by shader index.</summary>
    protected EffectList<ShaderReflection> reflections = new EffectList<ShaderReflection>();

    /// <summary>State id per shader set.</summary>
    protected EffectList<int> blendStateSlots = new EffectList<int>(-1);
    protected EffectList<int> depthStencilStateSlots = new EffectList<int>(-1);
    protected EffectList<int> rasterizerStateSlots = new EffectList<int>(-1);

    protected EffectList<T1> blendStateDeclarations = new EffectList<T1>();
    protected EffectList<T2> depthStencilStateDeclarations = new EffectList<T2>();
    protected EffectList<T3> rasterizerStateDeclarations = new EffectList<T3>();

    /// <summary>Constant buffer id and sampler id per shader and binding point.</summary>
    protected EffectGrid<int> constantBufferSlots = new EffectGrid<int>(-1);
    protected EffectGrid<int> samplerStateSlots = new EffectGrid<int>(-1);

    /// <summary>Binding point per shader and resource id; -1 where the shader does not bind it.</summary>
    protected EffectGrid<int> shaderResourceSlots = new EffectGrid<int>(-1);
    protected EffectGrid<int> unorderedAccessSlots = new EffectGrid<int>(-1);

    /// <summary>Per shader type, one past the highest binding point of constant buffers (0), samplers (1), shader resources (2) and unordered access (3).</summary>
    protected EffectGrid<int> slotCounts = new EffectGrid<int>(0);

    /// <summary>CPU copies of the constant buffers and their upload marks.</summary>
    protected EffectList<ByteBuffer> constantBufferData = new EffectList<ByteBuffer>();
    protected EffectList<bool> constantBufferDirty = new EffectList<bool>();

    /// <summary>Texture dimension per shader resource id (1 2D, 2 2D array, 3 cube, 4 cube array, 5 3D).</summary>
    protected EffectList<int> shaderResourceKinds = new EffectList<int>(0);

    /// <summary>Per parameter: buffer, offset, stride and count (X is -1 for none), and resource id ranges.</summary>
    protected EffectList<IntVector4> parameterLocations = new EffectList<IntVector4>(new IntVector4(-1, 0, 0, 0));
    protected EffectList<Point> parameterResources = new EffectList<Point>();
    protected EffectList<Point> parameterUnorderedAccess = new EffectList<Point>();
    protected EffectList<bool> rowMajorParameters = new EffectList<bool>();

    /// <summary>The resources bound per shader resource and unordered access id.</summary>
    protected EffectList<IGridCell> stateObjects = new EffectList<IGridCell>();
    protected EffectList<IGridBuffer> unorderedAccessObjects = new EffectList<IGridBuffer>();

    protected EffectBase(T0 source) : base(source)
    {
    }

    /// <summary>Number of declared parameter slots.</summary>
    public int ParameterCount => parameterLocations.Count;

    protected abstract T1 CreateBlendStateDeclaration(FieldFlags key, T1 declaration);

    protected abstract void CreateBlendState(int id, T1 declaration);

    protected abstract T2 CreateDepthStencilStateDeclaration(FieldFlags key, T2 declaration);

    protected abstract void CreateDepthStencilState(int id, T2 declaration);

    protected abstract T3 CreateRasterizerStateDeclaration(FieldFlags key, T3 declaration);

    protected abstract void CreateRasterizerState(int id, T3 declaration);

    protected abstract T4 CreateSamplerStateDeclaration(MaskFlags key, T4 declaration);

    protected abstract void CreateSamplerState(int id, T4 declaration);

    /// <summary>Creates the driver buffer of a constant buffer id; the size is a multiple of 16.</summary>
    protected abstract void CreateConstantBuffer(int id, int size);

    protected abstract void UploadConstantBuffer(int id, ByteBuffer data);

    /// <summary>Binds constant buffer <paramref name="id"/> (-1 for none) at a slot of a shader type.</summary>
    protected abstract void ApplyConstantBuffer(int type, int slot, int id);

    protected abstract void ApplySamplerState(int type, int slot, int id);

    /// <summary>Binds a resource at shader resource id <paramref name="index"/>.</summary>
    protected abstract void BindResource(int index, IGridCell resource);

    protected abstract void UnbindResource(int index);

    protected abstract void BindUnorderedAccessResource(int index, IGridBuffer resource);

    /// <summary>Reads the reflection data of a compiled shader file.</summary>
    protected abstract ShaderReflection ReflectShader(FilePath path);

    protected abstract void CreateShaderObject(int type, int shader, ByteBuffer code);

    /// <summary>Binds the shaders of a set on the device; -1 unbinds them.</summary>
    protected abstract void SelectShaderSet(int set);

    /// <summary>Applies the state objects and resources of the active set; <paramref name="flush"/> applies all, not just changes.</summary>
    protected internal abstract void ApplyStates(bool flush);
}
