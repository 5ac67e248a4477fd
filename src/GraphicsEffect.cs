/*
 * Holds the shader inputs of a drawing effect with one colored, textured pass, plus a pass with a
 * geometry shader on the Dx10 profile. Each property setter ignores an equal value; otherwise it
 * stores the value and raises its own dirty bit. GetFlags adds the device state's bit to those
 * bits. Upload tests the combined bits and writes each changed value to the slot that BindBuffer
 * looked up by name, so BindBuffer must run before Upload. The describe methods report passes,
 * shaders, inputs and render and sampler states to the host.
 */
using System;

internal sealed class GraphicsEffect : GraphicsObject2
{
  public readonly DeviceState Device;

  private long _gColor;
  private IntVector4 _gColors;
  private IGridSlice _gImage;
  private IGridSlice _gImageMask;
  private Rect2f _gScreenMask;
  private Matrix4 _gScreenMatrix;
  private Vector2f _gScreenOffset;
  private Size2 _gScreenSize;
  private int _gSlice;

  /// <summary>
  /// Slot indices filled by BindBuffer; -1 means not looked up yet, and _gslice is left at -1 when
  /// BindBuffer is told to skip it.
  /// </summary>
  private int _gcolor;

  private int _gcolors;

  private int _gimage;

  private int _gimageMask;

  private int _gscreenMask;

  private int _gscreenMatrix;

  private int _gscreenOffset;

  private int _gscreenSize;

  private int _gslice;

  /// <summary>
  /// The setters use bits 1, 2, 4, 8, 32, 64, 128, 256 and 512, which are the masks Upload tests;
  /// bit 16 is left for the device state in GetFlags. Image and ImageMask compare by reference, so
  /// only a different object raises their bit.
  /// </summary>
  public long Color
    { set { if (_gColor == value) { return; } _gColor = value; SetFlag(1L); } }

  public IntVector4 Colors
    { set { if (_gColors.Equals(value)) { return; } _gColors = value; SetFlag(2L); } }

  public IGridSlice Image
    { set { if (_gImage == value) { return; } _gImage = value; SetFlag(4L); } }

  public IGridSlice ImageMask
    { set { if (_gImageMask == value) { return; } _gImageMask = value; SetFlag(8L); } }

  public Rect2f ScreenMask
    { set { if (_gScreenMask.Equals(value)) { return; } _gScreenMask = value; SetFlag(32L); } }

  public Matrix4 ScreenMatrix
    { set { if (_gScreenMatrix.Equals(value)) { return; } _gScreenMatrix = value; SetFlag(64L); } }

  public Vector2f ScreenOffset
    { set { if (_gScreenOffset.Equals(value)) { return; } _gScreenOffset = value; SetFlag(128L); } }

  public Size2 ScreenSize
    { set { if (_gScreenSize.Equals(value)) { return; } _gScreenSize = value; SetFlag(256L); } }

  public int Slice
    { set { if (_gSlice == value) { return; } _gSlice = value; SetFlag(512L); } }

  public GraphicsEffect(Direction3 profile) : base(profile == Direction3.Dx9 ? "Graphics/DX9" : "Graphics/DX10")
  {
    Device = new DeviceState(profile);
    // The setters compare against these starting values, so setting Color to -1 on a new object
    // raises no bit and uploads nothing until another change or SetAllFlags marks it.
    _gColor = -1L;
    _gColors = IntVector4.Zero;
    _gScreenMask = Rect2f.Empty;
    _gScreenMatrix = Matrix4.Identity;
    _gScreenOffset = Vector2f.Zero;
    _gScreenSize = Size2.Zero;

    _gcolor = -1;
    _gcolors = -1;
    _gimage = -1;
    _gimageMask = -1;
    _gscreenMask = -1;
    _gscreenMatrix = -1;
    _gscreenSize = -1;
    _gslice = -1;

  }

  public override void Upload(ITableSource target, bool force = false)
  {
    // force only re-sends the two textures and is passed on to Device.Upload; every other value is
    // written only when its bit is set.
    long pending = GetFlags();

    if ((pending & 1) != 0)
    {
      target.SetVector(_gcolor, 0, global::Color.FromPacked(_gColor).Vector);
    }
    if ((pending & 2) != 0)
    {
      target.SetVector(_gcolors, 0, Converter.ToFloatVector(_gColors));
    }
    if (force || (pending & 4) != 0)
    {
      target.SetTexture(_gimage, 0, _gImage);
    }
    if (force || (pending & 8) != 0)
    {
      target.SetTexture(_gimageMask, 0, _gImageMask);
    }
    // Mask 40 is bits 8 and 32, so the screen mask is re-sent when either ImageMask or ScreenMask
    // changes, because the written value depends on both. With no image mask or an empty rectangle
    // it writes zero; a rectangle at (10,20) of size 100 by 50 gives (10,20,100,50).
    if ((pending & 40) != 0)
    {
      target.SetVector(_gscreenMask, 0, _gImageMask == null || _gScreenMask.IsEmpty ? FloatVector4.Zero : new FloatVector4(_gScreenMask.MinX, _gScreenMask.MinY, _gScreenMask.Width, _gScreenMask.Height));
    }
    if ((pending & 64) != 0)
    {
      target.SetMatrix(_gscreenMatrix, 0, _gScreenMatrix);
    }
    if ((pending & 128) != 0)
    {
      target.SetVector2(_gscreenOffset, 0, _gScreenOffset);
    }
    if ((pending & 256) != 0)
    {
      target.SetVector2(_gscreenSize, 0, Converter.ToVector(_gScreenSize));
    }
    // With BindBuffer option bit 1 the slot is -1, so Slice changes are never written.
    if (((pending & 512) != 0) && _gslice >= 0)
    {
      target.SetInt(_gslice, 0, _gSlice);
    }
    Device.Upload(target, force);
  }

  public override long GetFlags()
  {
    // The device state is asked for bit 16, which no property here uses, so its changes show up in
    // the combined mask.
    return (base.GetFlags() | Device.FlagOrDefault(16L));
  }

  public override void SetAllFlags(bool all)
  {
    base.SetAllFlags(all);
    Device.SetAllFlags(all);
  }

  public override void Release()
  {
    // Going through the setters means that non-null textures raise bits 4 and 8, so the next
    // Upload writes null to both slots.
    Image = null;
    ImageMask = null;
  }

  public override void BindBuffer(ITableSource source, int options = 0)
  {
    _gcolor = source.GetParameterIndex(LayerKind.Float4, "g_color", 0);
    _gcolors = source.GetParameterIndex(LayerKind.Float4, "g_colors", 0);
    _gimage = source.GetParameterIndex(LayerKind.Texture, "g_image", 0);
    _gimageMask = source.GetParameterIndex(LayerKind.Texture, "g_imageMask", 0);
    _gscreenMask = source.GetParameterIndex(LayerKind.Float4, "g_screenMask", 0);
    _gscreenMatrix = source.GetParameterIndex(LayerKind.Matrix4, "g_screenMatrix", 0);
    _gscreenOffset = source.GetParameterIndex(LayerKind.Float2, "g_screenOffset", 0);
    _gscreenSize = source.GetParameterIndex(LayerKind.Float2, "g_screenSize", 0);
    if ((options & 1) == 0)
    {
      _gslice = source.GetParameterIndex(LayerKind.Int, "g_slice", 0);
    }
    else
    {
      _gslice = -1;
    }
    Device.BindBuffer(source, 0);
  }

  public override void DescribeShaders(ILogSink sink, int options = 0)
  {
    string vertexShader = "VS | Graphics.VS | Tinman";
    string pixelShader = "PS | Graphics.PS | Tinman";
    string geometryShader = "GS | Graphics.GS | Tinman";

    // On the Dx10 profile, pass 1 gets the same vertex and pixel shaders as pass 0, plus a
    // geometry shader.
    sink.AddShaders(0, vertexShader, pixelShader, null, null, null);

    if (Device.Profile == Direction3.Dx10)
    {
      sink.AddShaders(1, vertexShader, geometryShader, pixelShader, null, null);
    }

    sink.AddVertexAttribute("data_Position", 0, Direction2.Float3, 0, 1);
    sink.AddVertexAttribute("data_Color", 0, Direction2.Color, 0, 1);
    sink.AddVertexAttribute("data_Coords", 0, Direction2.Float2, 0, 1);

    sink.AddConstantBuffer("CB_Graphics_Dynamic");
    sink.AddConstantBuffer("CB_Graphics_Static");
    sink.AddConstantBuffer("CB_Graphics_Volatile");

    sink.AddSampler("g_image", null);
    sink.AddSampler("g_imageMask", null);
  }

  public override FieldFlags GetView(int pass)
  {
    return FieldFlags.AlphaBlend | FieldFlags.DepthTest | FieldFlags.CullNone | FieldFlags.Transparent;
  }

  public override MaskFlags GetNamedView(string name)
  {
    if (name == "g_image")
      return MaskFlags.LinearWrap;
    if (name == "g_imageMask")
      return MaskFlags.LinearClamp;
    return base.GetNamedView(name);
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
