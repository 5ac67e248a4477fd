/*
 * Drives a model-drawing effect that owns five sub-states and adds per-model values: a transform,
 * depth bias, fade, two matrices, a tangent mask and a vertex color. Setters raise dirty bits.
 * GetFlags merges the sub-states' bits into the same mask, and Upload writes changed values to the
 * slots BindBuffer looked up, calling each sub-state's Upload along the way. A pass number packs a
 * pass type, an instanced bit, a wireframe bit and a cull mode. GetPassIndex builds it, and the
 * static decoders, GetView, DescribeShaders and DescribeSlot all read the same layout, so the
 * encoding must change in all of them together.
 */
using System;

internal sealed class ModelRenderer : GraphicsObject2
{
  /// <summary>
  /// The sub-states keep their own parameters; this class only forwards Upload, BindBuffer,
  /// SetAllFlags and Release to them and folds their dirty state into GetFlags.
  /// </summary>
  public readonly CameraState Camera;
  public readonly LightingState Lighting;
  public readonly DeviceState Device;
  public readonly MaterialState Material;
  public readonly RenderOptions Shadow;

  private Vector3 _gTransform;
  private float _gDepthBias;
  private FloatVector4 _gModelFade;
  private BlendMode _gModelMatrix;
  private BlendMode _gModelMatrixIT;

  private int _gdepthBias;

  private int _gmodelCenter;

  private int _gmodelFade;

  private int _gmodelMatrix;

  private int _gmodelMatrixIT;

  private int _gtangentMask;

  private int _gvertexColor;

  private Vector32 _gTangentMask;
  private Vector2f _gVertexColor;

  /// <summary>
  /// Own property bits are 2, 4, 8, 128, 256, 1024 and 2048, while 1, 16, 32, 64 and 512 belong to
  /// the sub-states in GetFlags, so a new property needs a bit outside both sets.
  /// </summary>
  public Vector3 Transform
    { set { if (_gTransform.Equals(value)) { return; } _gTransform = value; SetFlag(2L); } }

  public float DepthBias
    { set { if (_gDepthBias == value) { return; } _gDepthBias = value; SetFlag(4L); } }

  public FloatVector4 Fade
    { set { if (_gModelFade.Equals(value)) { return; } _gModelFade = value; SetFlag(8L); } }

  public BlendMode ModelMatrix
    { set { if (_gModelMatrix.Equals(value)) { return; } _gModelMatrix = value; SetFlag(128L); } }

  public BlendMode NormalMatrix
    { set { if (_gModelMatrixIT.Equals(value)) { return; } _gModelMatrixIT = value; SetFlag(256L); } }

  public Vector32 TangentMask
    { set { if (_gTangentMask.Equals(value)) { return; } _gTangentMask = value; SetFlag(1024L); } }

  public Vector2f VertexColor
    { set { if (_gVertexColor.Equals(value)) { return; } _gVertexColor = value; SetFlag(2048L); } }

  public ModelRenderer(Direction3 profile) : base(profile == Direction3.Dx9 ? "ModelRenderer/DX9" : "ModelRenderer/DX10")
  {
    Camera = new CameraState();
    Lighting = new LightingState();
    Device = new DeviceState(profile);
    Material = new MaterialState();
    Shadow = new RenderOptions();
    _gTransform = Vector3.Zero;
    _gModelFade = FloatVector4.Zero;
    _gModelMatrix = BlendMode.Identity;
    _gModelMatrixIT = BlendMode.Identity;
    _gTangentMask = Vector32.Default;
    _gVertexColor = Vector2f.Zero;

    _gdepthBias = -1;
    _gmodelCenter = -1;
    _gmodelFade = -1;
    _gmodelMatrix = -1;
    _gmodelMatrixIT = -1;
    _gtangentMask = -1;
    _gvertexColor = -1;

  }

  /// <summary>
  /// (pass % 12) / 4 yields 0, 1 or 2, and subtracting one gives -1, 0 or 1; for pass 45 that is 9
  /// / 4 = 2, so cull mode 1. Line passes at 60 and above always report 0.
  /// </summary>
  [HotPath]
  public static int GetCullMode(int pass)
  {
    if (GetPassType(pass) == 5)
    {
      return 0;
    }
    return ((pass % 12) / 4) - 1;
  }

  /// <summary>
  /// Layout: passType * 12, plus 1 if instanced, plus 2 if wireframe, plus (cullMode + 1) * 4, so
  /// types 0..4 fill 0..59; type 3, instanced, solid, cull mode 1 gives 36 + 1 + 0 + 8 = 45.
  /// cullMode must stay in -1..1, since 2 would add 12 and land in the next type's range. Type 5
  /// ignores wireframe and cull mode.
  /// </summary>
  [HotPath]
  public static int GetPassIndex(int passType, bool instanced, bool wireframe, int cullMode)
  {
    if (passType == 5)
    {
      return instanced ? 61 : 60;
    }

    int index = passType * 12;

    if (instanced)
    {
      index++;
    }
    if (wireframe)
    {
      index += 2;
    }

    index += ((cullMode + 1) * 4);

    return index;
  }

  public static bool IsInstanced(int pass)
  {
    return ((pass & 1) != 0);
  }

  [HotPath]
  public static int GetPassType(int pass)
  {
    // Indices 60 and 61 are the line passes; below that, each type spans 12 indices.
    if (pass >= 60)
    {
      return 5;
    }
    return (pass / 12);
  }

  public static bool IsWireframe(int pass)
  {
    return ((pass & 2) != 0);
  }

  public override void Upload(ITableSource target, bool force = false)
  {
    // force is not applied to this class's own values, only handed to the sub-states; these values
    // go out only when their bits are set.
    long pending = GetFlags();

    Camera.Upload(target, force);

    if ((pending & 2) != 0)
    {
      Vector32 low, high;

      // The transform is split into two packed parts, which go to elements 0 and 1 of
      // g_modelCenter; BindBuffer looks that slot up with a count of 2 to match.
      low = Converter.Split(_gTransform, out high);
      target.SetPackedVector(_gmodelCenter, 0, low);
      target.SetPackedVector(_gmodelCenter, 1, high);
    }
    if ((pending & 4) != 0)
    {
      target.SetFloat(_gdepthBias, 0, _gDepthBias);
    }

    Lighting.Upload(target, force);
    Device.Upload(target, force);
    Material.Upload(target, force);
    if ((pending & 8) != 0)
    {
      target.SetVector(_gmodelFade, 0, _gModelFade);
    }
    if ((pending & 128) != 0)
    {
      target.SetTransform(_gmodelMatrix, 0, _gModelMatrix);
    }
    if ((pending & 256) != 0)
    {
      target.SetTransform(_gmodelMatrixIT, 0, _gModelMatrixIT);
    }
    Shadow.Upload(target, force);
    if ((pending & 1024) != 0)
    {
      target.SetPackedVector(_gtangentMask, 0, _gTangentMask);
    }
    if ((pending & 2048) != 0)
    {
      target.SetVector2(_gvertexColor, 0, _gVertexColor);
    }
  }

  public override long GetFlags()
  {
    // Camera uses bit 1, lighting 16, device 32, material 64 and shadow 512, none of which overlap
    // this class's property bits.
    return (base.GetFlags() | Camera.FlagOrDefault(1L) | Lighting.FlagOrDefault(16L) |
       Device.FlagOrDefault(32L) | Material.FlagOrDefault(64L) | Shadow.FlagOrDefault(512L));
  }

  public override void SetAllFlags(bool all)
  {
    // Sets or clears this object's bits and all five sub-states' bits together, matching what
    // GetFlags reads.
    base.SetAllFlags(all);
    Camera.SetAllFlags(all);
    Lighting.SetAllFlags(all);
    Device.SetAllFlags(all);
    Material.SetAllFlags(all);
    Shadow.SetAllFlags(all);
  }

  public override void Release()
  {
    Camera.Release();
    Lighting.Release();
    Device.Release();
    Material.Release();
    Shadow.Release();
  }

  public override void BindBuffer(ITableSource source, int options = 0)
  {
    Camera.BindBuffer(source, 0);
    _gmodelCenter = source.GetParameterIndex(LayerKind.Float3, "g_modelCenter", 2);
    _gdepthBias = source.GetParameterIndex(LayerKind.Float, "g_depthBias", 0);
    _gmodelFade = source.GetParameterIndex(LayerKind.Float4, "g_modelFade", 0);
    Lighting.BindBuffer(source, 0);
    Device.BindBuffer(source, 0);
    Material.BindBuffer(source, 0);
    _gmodelMatrix = source.GetParameterIndex(LayerKind.Matrix3x4, "g_modelMatrix", 0);
    _gmodelMatrixIT = source.GetParameterIndex(LayerKind.Matrix3x4, "g_modelMatrixIT", 0);
    Shadow.BindBuffer(source, 0);
    _gtangentMask = source.GetParameterIndex(LayerKind.Float3, "g_tangentMask", 0);
    _gvertexColor = source.GetParameterIndex(LayerKind.Float2, "g_vertexColor", 0);
  }

  public override void DescribeShaders(ILogSink sink, int options = 0)
  {
    string lineGeometry = "          GS | Model.GS_Line           | Tinman";
    string pixelShader = "         PS | Model.PS_Pixel          | Tinman";
    string sampleShader = "        PS | Model.PS_Sample         | Tinman";
    string shadowPixel = "        PS | Model.PS_Shadow         | Tinman";
    string transparentPixel = "   PS | Model.PS_Transparent    | Tinman";
    string defaultVertex = "       VS | Model.VS_Default        | Tinman";
    string instanceVertex = "      VS | Model.VS_Instance       | Tinman";
    string instanceShadowVertex = "VS | Model.VS_InstanceShadow | Tinman";
    string shadowVertex = "        VS | Model.VS_Shadow         | Tinman";

    // Option bit 1 gives the OpaqueSample passes the plain pixel shader instead of the sample
    // shader.
    if ((options & 1) != 0)
    {
      sampleShader = pixelShader;
    }
    // Line passes 60 and 61 are registered only on the Dx10 profile, with the line geometry
    // shader; 61 uses the instance vertex shader.
    if (Device.Profile == Direction3.Dx10)
    {
      for (int instanced = 0; instanced < 2; instanced++)
      {
        sink.AddShaders(GetPassIndex(5, instanced != 0, false, 0), sampleShader, lineGeometry,
           instanced > 0 ? instanceVertex : defaultVertex, null, null);
      }
    }
    // 3 cull modes x 2 instancing x 2 wireframe = 12 combinations, each registering types 0 to 4,
    // so indices 0..59 all get shaders. Only type 3 is also registered through AddPass.
    for (int cullMode = -1; cullMode <= 1; cullMode++)
    {
      for (int instancedStep = 0; instancedStep < 2; instancedStep++)
      {
        bool instanced = instancedStep > 0;

        for (int wireframeStep = 0; wireframeStep < 2; wireframeStep++)
        {
          bool wireframe = wireframeStep != 0;
          string vertexShader = instanced ? instanceVertex : defaultVertex;

          sink.AddShaders(GetPassIndex(0, instanced, wireframe, cullMode), pixelShader, vertexShader, null, null, null);
          sink.AddShaders(GetPassIndex(1, instanced, wireframe, cullMode), sampleShader, vertexShader, null, null, null);
          sink.AddShaders(GetPassIndex(2, instanced, wireframe, cullMode), pixelShader, vertexShader, null, null, null);

          int transparentPass = GetPassIndex(3, instanced, wireframe, cullMode);

          sink.AddPass(transparentPass);
          sink.AddShaders(transparentPass, transparentPixel, vertexShader, null, null, null);
          // Shadow passes take the shadow vertex shader variants; vertexShader is declared again
          // on the next iteration, so this swap does not carry over.
          vertexShader = instanced ? instanceShadowVertex : shadowVertex;
          sink.AddShaders(GetPassIndex(4, instanced, wireframe, cullMode), shadowPixel, vertexShader, null, null, null);
        }
      }
    }

    sink.AddVertexAttribute("instance_Color", 1, Direction2.Color, 1, 1);
    sink.AddVertexAttribute("instance_Intensity", 1, Direction2.Float2, 3, 1);
    sink.AddVertexAttribute("instance_Matrix0", 1, Direction2.Float4, 2, 1);
    sink.AddVertexAttribute("instance_Matrix1", 1, Direction2.Float4, 3, 1);
    sink.AddVertexAttribute("instance_Position", 1, Direction2.Float3, 2, 1);
    sink.AddVertexAttribute("instance_Scale", 1, Direction2.Float2, 2, 1);
    sink.AddVertexAttribute("vertex_Bitangent", 0, Direction2.Float4, 1, 1);
    sink.AddVertexAttribute("vertex_Color", 0, Direction2.Color, 0, 1);
    sink.AddVertexAttribute("vertex_Coords", 0, Direction2.Float2, 0, 2);
    sink.AddVertexAttribute("vertex_Normal", 0, Direction2.Normal, 0, 1);
    sink.AddVertexAttribute("vertex_Position", 0, Direction2.Float3, 0, 1);
    sink.AddVertexAttribute("vertex_PositionExtra", 0, Direction2.Float3, 1, 1);
    sink.AddVertexAttribute("vertex_Tangent", 0, Direction2.Float4, 0, 1);

    sink.AddConstantBuffer("CB_Camera_Static");
    sink.AddConstantBuffer("CB_Lighting_Dynamic");
    sink.AddConstantBuffer("CB_Lighting_Static");
    sink.AddConstantBuffer("CB_Material_Dynamic1");
    sink.AddConstantBuffer("CB_Material_Dynamic2");
    sink.AddConstantBuffer("CB_Material_Dynamic3");
    sink.AddConstantBuffer("CB_Material_Static");
    sink.AddConstantBuffer("CB_Model_Dynamic");
    sink.AddConstantBuffer("CB_Model_Volatile");
    sink.AddConstantBuffer("CB_Shadow_Static");

    sink.AddSampler("g_environment", null);
    sink.AddSampler("g_material", null);
    sink.AddSampler("g_materialLut", null);
    sink.AddSampler("g_shadowMap", null);
  }

  public override FieldFlags GetView(int pass)
  {
    // Depth test is always on. Type 3 is transparent without blending and type 2 transparent with
    // alpha blending, while every other type, shadow and lines included, writes depth.
    FieldFlags flags = FieldFlags.DepthTest;
    int passType = GetPassType(pass);
    int cullMode = GetCullMode(pass);

    if (IsWireframe(pass))
    {
      flags |= FieldFlags.Wireframe;
    }
    if (passType == 3)
    {
      flags |= FieldFlags.Transparent;
    }
    else if (passType == 2)
    {
      flags |= FieldFlags.Transparent | FieldFlags.AlphaBlend;
    }
    else
    {
      flags |= FieldFlags.DepthWrite;
    }
    // Cull mode 0, which every line pass has, turns culling off, and 1 culls back faces; -1 adds
    // no cull flag and is the case DescribeSlot names CullFront.
    if (cullMode == 0)
    {
      flags |= FieldFlags.CullNone;
    }
    else if (cullMode > 0)
    {
      flags |= FieldFlags.CullBack;
    }

    return flags;
  }

  public override MaskFlags GetNamedView(string name)
  {
    if (name == "g_environment")
      return MaskFlags.AnisotropicClamp;
    if (name == "g_shadowMap")
      return MaskFlags.LinearClamp;
    if (name == "g_material")
      return MaskFlags.AnisotropicWrap;
    if (name == "g_materialLut")
      return MaskFlags.LinearClamp;
    return base.GetNamedView(name);
  }

  public override string DescribeSlot(int pass)
  {
    // Only indices 0..61 are decoded; negative or larger values go to the base class.
    if (pass < 0 || pass >= 62)
    {
      return base.DescribeSlot(pass);
    }

    string passName;

    switch (GetPassType(pass))
    {
      case 0:
        passName = "OpaquePixel";
        break;

      case 1:
        passName = "OpaqueSample";
        break;

      case 2:
        passName = "TransparentInOrder";
        break;

      case 3:
        passName = "TransparentNoOrder";
        break;

      case 4:
        passName = "Shadow";
        break;

      default:
        passName = "Lines";
        break;
    }

    bool wireframe;
    bool instanced;

    wireframe = IsWireframe(pass);
    instanced = IsInstanced(pass);

    int cullMode = GetCullMode(pass);

    // Joins the pass type name, the cull mode name and optional Instanced and Wireframe suffixes;
    // pass 45 yields TransparentNoOrder with CullBack and Instanced.
    return TextBuilder.CreateWriter("#(#@#)").Arg4(passName, null).Arg3(cullMode > 0 ? "CullBack" : cullMode < 0 ? "CullFront" : "CullNone", null).Arg2(instanced ?
       ",Instanced" : "", null).Arg1(wireframe ? ",Wireframe" : "", null);
  }

}
