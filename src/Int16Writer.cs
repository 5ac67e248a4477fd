/// <summary>
/// Writes coordinates as 16-bit values, either to a buffer (Emit) or to a stream (EmitTo). The
/// float overloads quantize first, with w going through QuantizeW. x and y are always written,
/// while z and w are written together only when there are more than two components, so three
/// components still write four values. The casts keep only the low 16 bits.
/// </summary>
internal sealed class Int16Writer : CoordWriterBase {
    public override void Emit(int x, int y = 0, int z = 0, int w = 0) {
        buffer.PutShort((short)x);
        buffer.PutShort((short)y);
        if (componentCount > 2) {
            buffer.PutShort((short)z);
            buffer.PutShort((short)w);
        }
    }
    public override void Emit(float x, float y = 0f, float z = 0f, float w = 0f) {
        Emit(Quantize(x), Quantize(y), Quantize(z), this.QuantizeW(w));
    }
    public override void EmitTo(int x, int y = 0, int z = 0, int w = 0) {
        stream.WriteInt16((short)x);
        stream.WriteInt16((short)y);
        if (componentCount > 2) {
            stream.WriteInt16((short)z);
            stream.WriteInt16((short)w);
        }
    }
    public override void EmitTo(float x, float y = 0f, float z = 0f, float w = 0f) {
        EmitTo(Quantize(x), Quantize(y), Quantize(z), this.QuantizeW(w));
    }
    /// <summary>
    /// The signed flag selects Short or UShort as the component type.
    /// </summary>
    internal Int16Writer(bool signed, int components, bool normalized, bool swapped) : base(signed ? ColorIndex.Short : ColorIndex.UShort, components, normalized, swapped) {}
}
