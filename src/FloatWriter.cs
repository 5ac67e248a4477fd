/// <summary>Writes one to four float components.</summary>
internal sealed class FloatWriter : CoordWriterBase
{
    internal FloatWriter(int components) : base(ColorIndex.Float, components, false, false)
    {
    }

    public override void Emit(int x, int y = 0, int z = 0, int w = 0) => Emit((float)x, y, z, w);

    public override void Emit(float x, float y = 0f, float z = 0f, float w = 0f)
    {
        buffer.PutFloat(x);
        if (componentCount > 1) buffer.PutFloat(y);
        if (componentCount > 2) buffer.PutFloat(z);
        if (componentCount > 3) buffer.PutFloat(w);
    }

    public override void EmitTo(int x, int y = 0, int z = 0, int w = 0) => EmitTo((float)x, y, z, w);

    public override void EmitTo(float x, float y = 0f, float z = 0f, float w = 0f)
    {
        stream.WriteSingle(x);
        if (componentCount > 1) stream.WriteSingle(y);
        if (componentCount > 2) stream.WriteSingle(z);
        if (componentCount > 3) stream.WriteSingle(w);
    }
}
