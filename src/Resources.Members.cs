using System;

/// <summary>
/// The tables of a GL context and the driver calls a GL or GLES subclass makes through its binding.
/// </summary>
internal abstract partial class GlContextState
{
    /// <summary>Number of driver tasks waiting for the context.</summary>
    protected int agbz;

    protected hga agca;

    /// <summary>Framebuffer per render-target set.</summary>
    protected ConfigHashMap<ResourceBindings, int> agcb = new ConfigHashMap<ResourceBindings, int>(16);

    /// <summary>The input layout key bound last.</summary>
    protected PipelineStateKey agcc;

    /// <summary>Vertex array object per input layout key.</summary>
    protected ConfigHashMap<PipelineStateKey, int> agcd = new ConfigHashMap<PipelineStateKey, int>(16);

    protected GlContextState(hga context)
    {
        agca = context;
    }

    /// <summary>Names the driver (vendor and renderer); program binaries are cached under it.</summary>
    public abstract string anpr { get; }

    /// <summary>Creates a render target of the given size and format.</summary>
    public abstract IContainerNode __ncf56087467f1cbabb0362c46(int width, int height, SurfaceFlags format, long clearColor = 0L, float clearDepth = 1f, int clearStencil = 0);

    /// <summary>Deletes a vertex array object.</summary>
    protected abstract void __n9f9767fb401b8433df569634(int vertexArray);

    /// <summary>Deletes a framebuffer.</summary>
    protected abstract void __n08a43f7644fe880484e4ec96(int frameBuffer);

    /// <summary>Binds a vertex array object; 0 unbinds.</summary>
    protected abstract void __nf38be9a24a6402b294a1fa43(int vertexArray);

    /// <summary>Creates the vertex array object that feeds a group's buffers to a program's attributes.</summary>
    protected abstract int __nc70693975a2b5b41a518002c(IRenderGroup group, int program, Grid2<int> view);
}

/// <summary>
/// The tables of a GL effect: per pass a program, per parameter its uniform location or texture
/// units, and the uniform buffers with their dirty ranges. The driver calls are made by a GL or
/// GLES subclass through its binding.
/// </summary>
internal abstract partial class EffectBase2<T0>
{
    /// <summary>Sampler object per pass and texture unit.</summary>
    protected EffectGrid<int> agck = new EffectGrid<int>(0);

    /// <summary>Driver shader per shader index.</summary>
    protected EffectList<int> agcl = new EffectList<int>(0);

    /// <summary>Storage buffer binding per pass and buffer slot.</summary>
    protected EffectGrid<int> agcm = new EffectGrid<int>(-1);

    /// <summary>Uniform block index per pass and buffer; -1 where the pass lacks the block.</summary>
    protected EffectGrid<int> agcn = new EffectGrid<int>(-1);

    /// <summary>Driver uniform buffer per buffer index.</summary>
    protected EffectList<int> agco = new EffectList<int>(0);

    /// <summary>Texture units per pass and resource slot.</summary>
    protected EffectGrid<int[]> agcp = new EffectGrid<int[]>(null);

    /// <summary>Preprocessor defines for the shader sources; dropped once the passes are compiled.</summary>
    internal ConfigHashMap<string, bool> agcq = new ConfigHashMap<string, bool>(8);

    protected GlContextState agcr;

    /// <summary>The program bound now, or 0.</summary>
    protected int agcs;

    /// <summary>Folder of the program binary cache, or null for no cache.</summary>
    protected FilePath agct;

    /// <summary>Program per hash of its shader sources.</summary>
    protected ConfigHashMap<Guid128, int> agcu = new ConfigHashMap<Guid128, int>(8);

    /// <summary>Program per pass.</summary>
    protected EffectList<int> agcv = new EffectList<int>(0);

    protected bool agcw;

    /// <summary>Render state flags enabled now and flags to apply again.</summary>
    protected FieldFlags agcx;

    protected FieldFlags agcy;

    /// <summary>Sampler objects.</summary>
    protected EffectList<int> agcz = new EffectList<int>(0);

    /// <summary>Source hash per shader.</summary>
    protected EffectList<Guid128> agda = new EffectList<Guid128>();

    /// <summary>Stage per shader.</summary>
    protected EffectList<int> agdb = new EffectList<int>(-1);

    /// <summary>Storage buffer slot per name.</summary>
    protected ConfigHashMap<string, int> agdc = new ConfigHashMap<string, int>(8);

    /// <summary>Storage buffer binding per parameter and pass.</summary>
    protected EffectGrid<int> agdd = new EffectGrid<int>(-1);

    /// <summary>Sampler slot per sampler flags.</summary>
    protected ConfigHashMap<int, int> agde = new ConfigHashMap<int, int>(8);

    /// <summary>Per uniform: buffer index, offset, element stride and row stride.</summary>
    protected EffectList<IntVector4> agdf = new EffectList<IntVector4>();

    /// <summary>CPU copy and dirty byte range of each uniform buffer.</summary>
    protected EffectList<ByteBuffer> agdg = new EffectList<ByteBuffer>();

    protected EffectList<Point> agdh = new EffectList<Point>();

    protected ConfigHashMap<string, int> agdi;

    /// <summary>Uniform or resource slot per name ("name" or "name.pass").</summary>
    protected ConfigHashMap<string, int> agdj = new ConfigHashMap<string, int>(16);

    /// <summary>Row-major flag per uniform.</summary>
    protected EffectList<bool> agdk = new EffectList<bool>();

    /// <summary>Per uniform: array size, rows, row size in bytes and parameter kind.</summary>
    protected EffectList<IntVector4> agdl = new EffectList<IntVector4>();

    /// <summary>Uniform slot per parameter and pass (pass 0 for uniforms in buffers).</summary>
    protected EffectGrid<int> agdm = new EffectGrid<int>(-1);

    /// <summary>The vertex attribute locations given to the input layouts.</summary>
    protected Grid2<int> agdn;

    /// <summary>Declared vertex attributes: location, semantic, first index and count.</summary>
    protected ConfigHashMap<string, IntVector4> agdo = new ConfigHashMap<string, IntVector4>(8);

    protected EffectBase2(T0 source, GlContextState context, FilePath cacheFolder) : base(source)
    {
        agcr = context;
        agct = cacheFolder;
    }

    /// <summary>Passes count as declared once named; the shaders are added per stage.</summary>
    internal void AddPass(int pass)
    {
        shaderSetCount = MathUtil.Max(shaderSetCount, pass + 1);
    }

    /// <summary>Binds a buffer to a storage buffer binding point.</summary>
    protected abstract void __n5f4627d701b53d267427ee37(int buffer, int binding);

    /// <summary>Puts the render states back to the driver defaults.</summary>
    protected abstract void __n0aa503ece1697e7ab3e226fa();

    /// <summary>Turns the render states named by the flags on or off.</summary>
    protected abstract void __n7306647141a14763c6ef0ad3(FieldFlags flags, bool enable);

    /// <summary>Creates a sampler object.</summary>
    protected abstract int __nb38e51c4cd45620eb71bc116();

    /// <summary>Sets filter and wrap modes of a sampler object.</summary>
    protected abstract void __nea936626896908c1e54d8b7a(int sampler, MaskFlags flags);

    protected abstract void __n10752c14d0da815c9c97bbac(int program);

    protected abstract void __n6d2c6b9d10e2e08100fe5602(int sampler);

    protected abstract void __nf5d5ccbafdec0f505641d4ab(int shader);

    protected abstract void __nee3c6023ed5531628196e9b2(int buffer);

    /// <summary>Makes a program current; 0 for none.</summary>
    protected abstract void __ne0c747bb814b3de31f5a388a(int program);

    /// <summary>The driver shader type of a stage; 0 when the driver lacks the stage.</summary>
    protected abstract int __nbf581319326c8d5ee91c21ea(int stage);

    /// <summary>Compiles a shader from its sources; the path names it in errors.</summary>
    protected abstract int __nd0cbf50388715d8b078512d0(int type, string[] sources, FilePath path);

    /// <summary>Strings naming the driver, hashed to tell cached program binaries apart.</summary>
    protected abstract string[] __n96acb02e1729d91d43523264();

    /// <summary>Links the shaders of a pass into <paramref name="program"/> (0 makes a new one) and returns it.</summary>
    protected abstract int __n3ee25552f53747067f91f30f(int program, int pass);

    /// <summary>Reads the uniforms, blocks and samplers of a linked program into the tables.</summary>
    protected abstract void __nab07263c407c0a40810b9306(int program);

    /// <summary>Uploads bytes to a uniform buffer; a call with 0 and null ends a batch of uploads.</summary>
    protected abstract void __nd2422a4b71d4dd837f7b0569(int buffer, ByteBuffer data);

    /// <summary>Binds a texture (handle 0 for none) to a texture unit.</summary>
    protected abstract void __n5653afab787a1f1532a5cd7f(int unit, int texture, int length);
}
