/// <summary>
/// Implements the writer, color, drawable and stretch interfaces with methods that do nothing, so
/// any input given to it is discarded. The private constructor leaves the shared Instance as the
/// only object.
/// </summary>
internal sealed class NullSink : IVertexElementWriter, ColorTarget, IDrawable, IStretchable {
    [Singleton]
    internal static readonly NullSink Instance = new NullSink();
    public void SetPoint(ByteBuffer buffer) {
    }
    public void SetLine(BinaryStream stream) {
    }
    public void Draw() {
    }
    public void Emit(int x, int y = 0, int z = 0, int w = 0) {
    }
    public void Emit(float x, float y = 0f, float z = 0f, float w = 0f) {
    }
    public void SetColor(float red, float green = 0f, float blue = 0f, float alpha = 0f) {
    }
    public void SetPosition(int x, int y = 0, int z = 0, int w = 0) {
    }
    public void Stretch(int x, int y = 0, int z = 0, int w = 0) {
    }
    public void StretchF(float x, float y = 0f, float z = 0f, float w = 0f) {
    }
    private NullSink() {}
}
