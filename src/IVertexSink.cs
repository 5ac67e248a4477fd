/// <summary>
/// Receives the emitted sample of each mesh vertex.
/// </summary>
internal interface IVertexSink
{
    void Store(int vertex, Sample sample);
}
