using System;

/// <summary>
/// The tables of a GL context and the driver calls a GL or GLES subclass makes through its binding.
/// </summary>
internal abstract partial class GlContextState
{
    /// <summary>Number of driver tasks waiting for the context.</summary>
    protected int pendingTasks;

    protected IGlContext context;

    /// <summary>Framebuffer per render-target set.</summary>
    protected ConfigHashMap<ResourceBindings, int> frameBuffers = new ConfigHashMap<ResourceBindings, int>(16);

    /// <summary>The input layout key bound last.</summary>
    protected PipelineStateKey currentLayoutKey;

    /// <summary>Vertex array object per input layout key.</summary>
    protected ConfigHashMap<PipelineStateKey, int> vertexArrays = new ConfigHashMap<PipelineStateKey, int>(16);

    protected GlContextState(IGlContext context)
    {
        this.context = context;
    }

    /// <summary>Names the driver (vendor and renderer); program binaries are cached under it.</summary>
    public abstract string DriverName { get; }

    /// <summary>Creates a render target of the given size and format.</summary>
    public abstract IContainerNode CreateRenderTarget(int width, int height, SurfaceFlags format, long clearColor = 0L, float clearDepth = 1f, int clearStencil = 0);

    /// <summary>Deletes a vertex array object.</summary>
    protected abstract void DeleteVertexArray(int vertexArray);

    /// <summary>Deletes a framebuffer.</summary>
    protected abstract void DeleteFrameBuffer(int frameBuffer);

    /// <summary>Binds a vertex array object; 0 unbinds.</summary>
    protected abstract void BindVertexArray(int vertexArray);

    /// <summary>Creates the vertex array object that feeds a group's buffers to a program's attributes.</summary>
    protected abstract int CreateVertexArray(IRenderGroup group, int program, Grid2<int> view);
}

/// <summary>
/// The tables of a GL effect: per pass a program, per parameter its uniform location or texture
/// units, and the uniform buffers with their dirty ranges. The driver calls are made by a GL or
/// GLES subclass through its binding.
/// </summary>
internal abstract partial class EffectBase2<T0>
{
    /// <summary>Sampler object per pass and texture unit.</summary>
    protected EffectGrid<int> passSamplers = new EffectGrid<int>(0);

    /// <summary>Driver shader per shader index.</summary>
    protected EffectList<int> shaders = new EffectList<int>(0);

    /// <summary>Storage buffer binding per pass and buffer slot.</summary>
    protected EffectGrid<int> storageBindings = new EffectGrid<int>(-1);

    /// <summary>Uniform block index per pass and buffer; -1 where the pass lacks the block.</summary>
    protected EffectGrid<int> blockIndices = new EffectGrid<int>(-1);

    /// <summary>Driver uniform buffer per buffer index.</summary>
    protected EffectList<int> uniformBuffers = new EffectList<int>(0);

    /// <summary>Texture units per pass and resource slot.</summary>
    protected EffectGrid<int[]> textureUnits = new EffectGrid<int[]>(null);

    /// <summary>Preprocessor defines for the shader sources; dropped once the passes are compiled.</summary>
    internal ConfigHashMap<string, bool> Defines = new ConfigHashMap<string, bool>(8);

    protected GlContextState contextState;

    /// <summary>The program bound now, or 0.</summary>
    protected int currentProgram;

    /// <summary>Folder of the program binary cache, or null for no cache.</summary>
    protected FilePath binaryCacheFolder;

    /// <summary>Program per hash of its shader sources.</summary>
    protected ConfigHashMap<Guid128, int> programsByHash = new ConfigHashMap<Guid128, int>(8);

    /// <summary>Program per pass.</summary>
    protected EffectList<int> passPrograms = new EffectList<int>(0);

    protected bool passesCompiled;

    /// <summary>Render state flags enabled now and flags to apply again.</summary>
    protected FieldFlags enabledStates;

    protected FieldFlags reapplyStates;

    /// <summary>Sampler objects.</summary>
    protected EffectList<int> samplers = new EffectList<int>(0);

    /// <summary>Source hash per shader.</summary>
    protected EffectList<Guid128> shaderHashes = new EffectList<Guid128>();

    /// <summary>Stage per shader.</summary>
    protected EffectList<int> shaderStages = new EffectList<int>(-1);

    /// <summary>Storage buffer slot per name.</summary>
    protected ConfigHashMap<string, int> storageSlots = new ConfigHashMap<string, int>(8);

    /// <summary>Storage buffer binding per parameter and pass.</summary>
    protected EffectGrid<int> parameterStorageBindings = new EffectGrid<int>(-1);

    /// <summary>Sampler slot per sampler flags.</summary>
    protected ConfigHashMap<int, int> samplerSlots = new ConfigHashMap<int, int>(8);

    /// <summary>Per uniform: buffer index, offset, element stride and row stride.</summary>
    protected EffectList<IntVector4> uniformLocations = new EffectList<IntVector4>();

    /// <summary>CPU copy and dirty byte range of each uniform buffer.</summary>
    protected EffectList<ByteBuffer> uniformData = new EffectList<ByteBuffer>();

    protected EffectList<Point> dirtyRanges = new EffectList<Point>();

    protected ConfigHashMap<string, int> agdi;

    /// <summary>Uniform or resource slot per name ("name" or "name.pass").</summary>
    protected ConfigHashMap<string, int> slotsByName = new ConfigHashMap<string, int>(16);

    /// <summary>Row-major flag per uniform.</summary>
    protected EffectList<bool> rowMajor = new EffectList<bool>();

    /// <summary>Per uniform: array size, rows, row size in bytes and parameter kind.</summary>
    protected EffectList<IntVector4> uniformLayouts = new EffectList<IntVector4>();

    /// <summary>Uniform slot per parameter and pass (pass 0 for uniforms in buffers).</summary>
    protected EffectGrid<int> uniformSlots = new EffectGrid<int>(-1);

    /// <summary>The vertex attribute locations given to the input layouts.</summary>
    protected Grid2<int> attributeLocations;

    /// <summary>Declared vertex attributes: location, semantic, first index and count.</summary>
    protected ConfigHashMap<string, IntVector4> declaredAttributes = new ConfigHashMap<string, IntVector4>(8);

    protected EffectBase2(T0 source, GlContextState context, FilePath cacheFolder) : base(source)
    {
        contextState = context;
        binaryCacheFolder = cacheFolder;
    }

    /// <summary>Passes count as declared once named; the shaders are added per stage.</summary>
    internal void AddPass(int pass)
    {
        shaderSetCount = MathUtil.Max(shaderSetCount, pass + 1);
    }

    /// <summary>Binds a buffer to a storage buffer binding point.</summary>
    protected abstract void BindStorageBuffer(int buffer, int binding);

    /// <summary>Puts the render states back to the driver defaults.</summary>
    protected abstract void ResetRenderStates();

    /// <summary>Turns the render states named by the flags on or off.</summary>
    protected abstract void SetRenderStates(FieldFlags flags, bool enable);

    /// <summary>Creates a sampler object.</summary>
    protected abstract int CreateSampler();

    /// <summary>Sets filter and wrap modes of a sampler object.</summary>
    protected abstract void SetSamplerModes(int sampler, MaskFlags flags);

    protected abstract void DeleteProgram(int program);

    protected abstract void DeleteSampler(int sampler);

    protected abstract void DeleteShader(int shader);

    protected abstract void DeleteBuffer(int buffer);

    /// <summary>Makes a program current; 0 for none.</summary>
    protected abstract void UseProgram(int program);

    /// <summary>The driver shader type of a stage; 0 when the driver lacks the stage.</summary>
    protected abstract int GetDriverShaderType(int stage);

    /// <summary>Compiles a shader from its sources; the path names it in errors.</summary>
    protected abstract int CompileShader(int type, string[] sources, FilePath path);

    /// <summary>Strings naming the driver, hashed to tell cached program binaries apart.</summary>
    protected abstract string[] GetDriverStrings();

    /// <summary>Links the shaders of a pass into <paramref name="program"/> (0 makes a new one) and returns it.</summary>
    protected abstract int LinkProgram(int program, int pass);

    /// <summary>Reads the uniforms, blocks and samplers of a linked program into the tables.</summary>
    protected abstract void ReadProgramTables(int program);

    /// <summary>Uploads bytes to a uniform buffer; a call with 0 and null ends a batch of uploads.</summary>
    protected abstract void UploadUniformBuffer(int buffer, ByteBuffer data);

    /// <summary>Binds a texture (handle 0 for none) to a texture unit.</summary>
    protected abstract void BindTexture(int unit, int texture, int length);
}
