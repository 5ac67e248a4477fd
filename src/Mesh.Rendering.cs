internal sealed partial class Mesh
{
    public int[] GetInts(VertexAttribute attribute)
    {
        return (int[])GetArray(attribute);
    }

    /// <summary>Adds storage for the attribute unless the mesh already has it.</summary>
    public void Require(VertexAttribute attribute)
    {
        if (!arrays.ContainsKey(attribute))
        {
            AddAttribute(attribute);
        }
    }
}
