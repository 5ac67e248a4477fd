/// <summary>Writes the components of one vertex element, attached either to a buffer or to a stream.</summary>
internal interface IVertexElementWriter
{
    /// <summary>Attaches the writer to a buffer.</summary>
    void SetPoint(ByteBuffer buffer);

    /// <summary>Attaches the writer to a stream.</summary>
    void SetLine(BinaryStream stream);

    /// <summary>Detaches the writer.</summary>
    void Draw();

    void Emit(int x, int y = 0, int z = 0, int w = 0);

    void Emit(float x, float y = 0f, float z = 0f, float w = 0f);

    void Attach(BinaryStream stream) => SetLine(stream);

    void Detach() => Draw();
}
