
/// <summary>
/// Draws a sky either from an environment map or in a uniform color, built from a CameraState, a
/// LightingState and its own packed sky color. The color setter marks dirty bit 2. Upload writes
/// that color before forwarding to both children, while GetFlags folds the children into bits 1 and
/// 4.
/// </summary>
internal sealed class SkyTechnique : GraphicsObject2
{
    public readonly CameraState Camera;
    public readonly LightingState Environment;
    /// <summary>
    /// Starts at -1L, so the first assignment of any other value flags an upload.
    /// </summary>
    private long skyColor;
    private int skyColorSlot;
    public long SkyColor
    {
        set
        {
            if (skyColor == value)
            {
                return;
            }
            skyColor = value;
            SetFlag(2L);
        }
    }
    public SkyTechnique() : base("Sky")
    {
        skyColor = -1L;
        Camera = new CameraState();
        Environment = new LightingState();
        skyColorSlot = -1;
    }
    public override void Upload(ITableSource table, bool force = false)
    {
        if ((GetFlags() & 2L) != 0L)
        {
            table.SetFloat4(skyColorSlot, 0, PackedColor.ToFloatColor(skyColor));
        }
        Camera.Upload(table, force);
        Environment.Upload(table, force);
    }
    public override long GetFlags()
    {
        return base.GetFlags() | Camera.FlagOrDefault(1L) | Environment.FlagOrDefault(4L);
    }
    public override void SetAllFlags(bool value)
    {
        base.SetAllFlags(value);
        Camera.SetAllFlags(value);
        Environment.SetAllFlags(value);
    }
    public override void Release()
    {
        Camera.Release();
        Environment.Release();
    }
    public override void BindBuffer(ITableSource table, int options = 0)
    {
        skyColorSlot = table.Declare(LayerKind.Float4, "g_skyColor", 0);
        // Option 3 skips both the camera block and the far value, leaving only the view-projection
        // matrices for the sky shaders.
        Camera.BindBuffer(table, 3);
        Environment.BindBuffer(table, 1);
    }
    public override void DescribeShaders(ILogSink builder, int options = 0)
    {
        string mapShader = "  PS | Sky.PS_Map   | Tinman";
        string colorShader = "PS | Sky.PS_Color | Tinman";
        string vertexShader = "      VS | Sky.VS       | Tinman";
        // Pass 0 uses PS_Map and pass 1 uses PS_Color, each with the same vertex shader;
        // DescribeSlot names them EnvironmentMap and UniformColor.
        builder.AddShaders(0, mapShader, vertexShader, null, null, null);
        builder.AddShaders(1, colorShader, vertexShader, null, null, null);
        builder.AddVertexAttribute("data_Position", 0, Direction2.Float3, 0, 1);
        builder.AddConstantBuffer("CB_Camera_Static");
        builder.AddConstantBuffer("CB_Lighting_Static");
        builder.AddConstantBuffer("CB_Sky_Static");
        builder.AddSampler("g_environment", null);
    }
    public override FieldFlags GetView(int pass)
    {
        // Fragments pass only where their depth is less than or equal to the stored value, and the
        // depth buffer is not written.
        return FieldFlags.ColorWrite | FieldFlags.DepthLessEqual | FieldFlags.CullNone | FieldFlags.NoDepthWrite;
    }
    public override MaskFlags GetNamedView(string name)
    {
        if (name == "g_environment")
        {
            // Linear filtering with wrapping in both directions and no Mipmap flag.
            return MaskFlags.Linear | MaskFlags.WrapU | MaskFlags.WrapV;
        }
        return base.GetNamedView(name);
    }
    public override string DescribeSlot(int pass)
    {
        switch (pass)
        {
        case 0:
            return "EnvironmentMap";
        case 1:
            return "UniformColor";
        default:
            return base.DescribeSlot(pass);
        }
    }
}
