
/// <summary>
/// Combines a CameraState and a DeviceState into one technique, and its calls fan out to both
/// children. GetFlags merges the children into bits 1 and 2 of its own flags through FlagOrDefault,
/// and SetAllFlags, Upload and Release forward to each child. BindBuffer passes option 1 to the
/// camera, so only the camera's far value and matrix slot are declared. The Direct3D10 API gets a
/// second pass, named Line, that adds a geometry shader to the same vertex and pixel shaders. Both
/// passes share one state: depth test without depth write and no culling.
/// </summary>
internal sealed class RendererTechnique : GraphicsObject2
{
    public readonly CameraState Camera;
    public readonly DeviceState Program;
    public RendererTechnique(Direction3 api) : base(api == Direction3.Direct3D9 ? "Renderer/DX9" : "Renderer/DX10")
    {
        Camera = new CameraState();
        Program = new DeviceState(api);
    }
    public override void Upload(ITableSource table, bool force = false)
    {
        Camera.Upload(table, force);
        Program.Upload(table, force);
    }
    public override long GetFlags()
    {
        return base.GetFlags() | Camera.FlagOrDefault(1L) | Program.FlagOrDefault(2L);
    }
    public override void SetAllFlags(bool value)
    {
        base.SetAllFlags(value);
        Camera.SetAllFlags(value);
        Program.SetAllFlags(value);
    }
    public override void Release()
    {
        Camera.Release();
        Program.Release();
    }
    public override void BindBuffer(ITableSource table, int options = 0)
    {
        Camera.BindBuffer(table, 1);
        Program.BindBuffer(table, 0);
    }
    public override void DescribeShaders(ILogSink builder, int options = 0)
    {
        string geometryShader = "GS | Renderer.GS | Tinman";
        string vertexShader = "VS | Renderer.VS | Tinman";
        string pixelShader = "PS | Renderer.PS | Tinman";
        builder.AddShaders(0, vertexShader, pixelShader, null, null, null);
        if (Program.Api == Direction3.Direct3D10)
        {
            builder.AddShaders(1, vertexShader, pixelShader, geometryShader, null, null);
        }
        builder.AddVertexAttribute("data_Position", 0, Direction2.Float3, 0, 1);
        builder.AddVertexAttribute("data_Color", 0, Direction2.UByte4N, 0, 1);
        builder.AddConstantBuffer("CB_Camera_Static");
        builder.AddConstantBuffer("CB_Renderer_Dynamic");
    }
    public override FieldFlags GetView(int pass)
    {
        return FieldFlags.ColorWrite | FieldFlags.DepthTest | FieldFlags.CullNone | FieldFlags.NoDepthWrite;
    }
    public override string DescribeSlot(int pass)
    {
        switch (pass)
        {
        case 0:
            return "Default";
        case 1:
            return "Line";
        default:
            return base.DescribeSlot(pass);
        }
    }
}
