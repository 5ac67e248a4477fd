/// <summary>
/// Packs three quantized components into one 32-bit word, 10 bits each, with x at bits 20-29, y at
/// bits 10-19 and z at bits 0-9, leaving the top two bits zero. w is always ignored, and the float
/// overloads pass 0 for it.
/// </summary>
internal sealed class Packed10BitWriter : CoordWriterBase {
    public override void Emit(int x, int y = 0, int z = 0, int w = 0) {
        // Example: x=1, y=2, z=3 gives 1<<20 | 2<<10 | 3 = 1050627. Values outside 0-1023 are
        // masked to their low 10 bits.
        buffer.PutInt32((x & 1023) << 20 | (y & 1023) << 10 | z & 1023);
    }
    public override void Emit(float x, float y = 0f, float z = 0f, float w = 0f) {
        Emit(Quantize(x), Quantize(y), Quantize(z), 0);
    }
    public override void EmitTo(int x, int y = 0, int z = 0, int w = 0) {
        stream.WriteInt32((x & 1023) << 20 | (y & 1023) << 10 | z & 1023);
    }
    public override void EmitTo(float x, float y = 0f, float z = 0f, float w = 0f) {
        EmitTo(Quantize(x), Quantize(y), Quantize(z), 0);
    }
    /// <summary>
    /// Fixed at three components. The signed flag picks Int10 or UInt10.
    /// </summary>
    internal Packed10BitWriter(bool signed, bool normalized, bool swapped) : base(signed ? ColorIndex.Int10 : ColorIndex.UInt10, 3, normalized, swapped) {}
}
