/// <summary>
/// Reads an image into a texel buffer of the given format, with its mipmaps, and saves it as a
/// TXB file when a path is given.
/// </summary>
internal sealed class TexelBufferReader : Operation
{
    private readonly IUnitValue source;
    private readonly FilePath path;
    private readonly PixelFormat format;
    private readonly int levels;
    private readonly bool forceNormalAlpha;
    private SampleLevel result;

    public TexelBufferReader(IUnitValue source, FilePath path, PixelFormat format, int levels, bool forceNormalAlpha)
    {
        this.source = source;
        this.path = path;
        this.format = format;
        this.levels = levels;
        this.forceNormalAlpha = forceNormalAlpha;
    }

    public override string Name { get { return "TexelBufferReader"; } }

    /// <summary>The texel buffer read so far; null before the operation ran.</summary>
    public SampleLevel Result { get { return result; } }

    /// <summary>The configuration of the texel buffer this operation produces.</summary>
    public override ConfigValue ToConfig()
    {
        if (result == null)
            RunCore(null);
        return SampleLevel.Factory.ToConfig(result);
    }

    protected override void RunCore(IProgress progress)
    {
        SampleLevel level = source.Compute(Orientation.Auto, format, levels);
        level.Flag = forceNormalAlpha;
        if (path != null)
            level.Save(path);
        if (result != null)
            result.Dispose();
        result = level;
    }

    protected override void ReleaseResources()
    {
        if (result != null)
        {
            result.Dispose();
            result = null;
        }
        base.ReleaseResources();
    }
}
