/*
 * Holds the inputs of a two-pass effect over one or two input textures and an offset. The setters
 * raise bits 1, 2 and 4 on a change. Upload writes both textures into elements 0 and 1 of the
 * single g_input slot, which BindBuffer looks up with two elements, and then writes the offset.
 * Pass 0 adds min and mag filter flags, and pass 1 adds alpha blending.
 */
using System;

internal sealed class ProcessEffect : GraphicsObject2
{
  private IGridSlice _gInput;

  private IGridSlice _gInputSecond;

  private Vector2f _gOffset;

  private int _ginput;

  private int _goffset;

  /// <summary>
  /// The cast to object makes this a reference comparison, so only a different texture object
  /// raises the bit.
  /// </summary>
  public IGridSlice Input
    { set { if ((object)_gInput == value) { return; } _gInput = value; SetFlag(1L); } }

  public IGridSlice InputSecond
    { set { if ((object)_gInputSecond == value) { return; } _gInputSecond = value; SetFlag(2L); } }

  public Vector2f Offset
    { set { if (_gOffset.Equals(value)) { return; } _gOffset = value; SetFlag(4L); } }

  public ProcessEffect() : base("Process")
  {
    _gOffset = Vector2f.Zero;
    _ginput = -1;
    _goffset = -1;
  }

  public override void Upload(ITableSource target, bool force = false)
  {
    long pending = GetFlags();

    // force re-sends both textures even when unchanged; the offset still needs its bit.
    if (force || (pending & 1) != 0)
    {
      target.SetTexture(_ginput, 0, _gInput);
    }
    if (force || (pending & 2) != 0)
    {
      // The second input shares the g_input slot at element 1.
      target.SetTexture(_ginput, 1, _gInputSecond);
    }
    if ((pending & 4) != 0)
    {
      target.SetVector2(_goffset, 0, _gOffset);
    }
  }

  public override void Release()
  {
    Input = null;
    InputSecond = null;
  }

  public override void BindBuffer(ITableSource source, int options = 0)
  {
    _ginput = source.GetParameterIndex(LayerKind.Texture, "g_input", 2);
    _goffset = source.GetParameterIndex(LayerKind.Float2, "g_offset", 0);
  }

  public override void DescribeShaders(ILogSink sink, int options = 0)
  {
    string blurPixel = "        PS | Process.PS_Blur         | Tinman";
    string transparencyPixel = "PS | Process.PS_Transparency | Tinman";
    string vertexShader = "             VS | Process.VS              | Tinman";

    sink.AddPass(0);
    sink.AddPass(1);
    sink.AddShaders(0, blurPixel, vertexShader, null, null, null);
    sink.AddShaders(1, transparencyPixel, vertexShader, null, null, null);
    sink.AddVertexAttribute("data_Position", 0, Direction2.Float3, 0, 1);

    sink.AddConstantBuffer("CB_Process_Static");

    sink.AddSampler("g_input", null);
  }

  public override FieldFlags GetView(int pass)
  {
    // Neither pass is culled; numbers other than 0 and 1 get only this flag.
    FieldFlags flags = FieldFlags.CullNone;

    if (pass == 0)
    {
      flags |= FieldFlags.FilterMin | FieldFlags.FilterMag;
    }
    else if (pass == 1)
    {
      flags |= FieldFlags.AlphaBlend;
    }

    return flags;
  }

  public override MaskFlags GetNamedView(string name)
  {
    if (name == "g_input")
      return MaskFlags.LinearClamp;
    return base.GetNamedView(name);
  }

  public override string DescribeSlot(int pass)
  {
    switch (pass)
    {
      case 0:
        return "Blur";

      case 1:
        return "Transparency";

        default:
          return base.DescribeSlot(pass);
    }
  }

}
