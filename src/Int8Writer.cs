/*
 * Writes coordinates as single bytes, to a buffer or a stream. All four components are always
 * written, whatever the component count, and the sbyte casts keep only the low 8 bits. The float
 * overloads quantize first, with w going through QuantizeW.
 */
using System;
internal sealed class Int8Writer : CoordWriterBase {
    public override void Emit(int x, int y = 0, int z = 0, int w = 0) {
        buffer.PutByte((sbyte)x);
        buffer.PutByte((sbyte)y);
        buffer.PutByte((sbyte)z);
        buffer.PutByte((sbyte)w);
    }
    public override void Emit(float x, float y = 0f, float z = 0f, float w = 0f) {
        Emit(Quantize(x), Quantize(y), Quantize(z), this.QuantizeW(w));
    }
    public override void EmitTo(int x, int y = 0, int z = 0, int w = 0) {
        stream.WriteInt8((sbyte)x);
        stream.WriteInt8((sbyte)y);
        stream.WriteInt8((sbyte)z);
        stream.WriteInt8((sbyte)w);
    }
    public override void EmitTo(float x, float y = 0f, float z = 0f, float w = 0f) {
        EmitTo(Quantize(x), Quantize(y), Quantize(z), this.QuantizeW(w));
    }
    /// <summary>
    /// The signed flag selects SByte or Byte.
    /// </summary>
    internal Int8Writer(bool signed, int components, bool normalized, bool swapped) : base(signed ? ColorIndex.SByte : ColorIndex.Byte, components, normalized, swapped) {}
}
