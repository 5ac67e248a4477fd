internal abstract partial class VertexArray
{
    /// <summary>The number of vertices the array was created for.</summary>
    public int Capacity => ElementCount;
}
