/// <summary>
/// Writes each coordinate as a 32-bit integer, to a buffer through Emit or to a stream through
/// EmitTo. Only as many components as componentCount are written: with 3, the values are x, y and
/// z. The float overloads quantize each component, using QuantizeW for w.
/// </summary>
internal sealed class Int32Writer : CoordWriterBase {
    public override void Emit(int x, int y = 0, int z = 0, int w = 0) {
        buffer.PutInt32(x);
        if (componentCount > 1) {
            buffer.PutInt32(y);
        }
        if (componentCount > 2) {
            buffer.PutInt32(z);
        }
        if (componentCount > 3) {
            buffer.PutInt32(w);
        }
    }
    public override void Emit(float x, float y = 0f, float z = 0f, float w = 0f) {
        Emit(Quantize(x), Quantize(y), Quantize(z), this.QuantizeW(w));
    }
    public override void EmitTo(int x, int y = 0, int z = 0, int w = 0) {
        stream.WriteInt32(x);
        if (componentCount > 1) {
            stream.WriteInt32(y);
        }
        if (componentCount > 2) {
            stream.WriteInt32(z);
        }
        if (componentCount > 3) {
            stream.WriteInt32(w);
        }
    }
    public override void EmitTo(float x, float y = 0f, float z = 0f, float w = 0f) {
        EmitTo(Quantize(x), Quantize(y), Quantize(z), this.QuantizeW(w));
    }
    /// <summary>
    /// Always built without normalization or swapping. The signed flag picks Int or UInt.
    /// </summary>
    internal Int32Writer(bool signed, int components) : base(signed ? ColorIndex.Int : ColorIndex.UInt, components, false, false) {}
}
