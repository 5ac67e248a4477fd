internal sealed partial class VertexKey
{
    public bool Equals(VertexKey other)
    {
        if ((object)other == (object)this)
        {
            return true;
        }
        return (object)other != null && _hashCode == other._hashCode && material == other.material && _edge.Equals(other._edge)
            && positionIndex.Equals(other.positionIndex) && texCoordIndex.Equals(other.texCoordIndex)
            && tangentIndex.Equals(other.tangentIndex) && colorIndex.Equals(other.colorIndex)
            && auxIndex.Equals(other.auxIndex) && normalIndex.Equals(other.normalIndex)
            && vertexIndex.Equals(other.vertexIndex);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as VertexKey);
    }

    /// <summary>Orders keys by material, then by their elements, then by edge.</summary>
    public int CompareTo(VertexKey other)
    {
        if ((object)other == null)
        {
            return 1;
        }
        int result;
        if ((result = ((int)material).CompareTo((int)other.material)) != 0
            || (result = positionIndex.CompareTo(other.positionIndex)) != 0
            || (result = texCoordIndex.CompareTo(other.texCoordIndex)) != 0
            || (result = normalIndex.CompareTo(other.normalIndex)) != 0
            || (result = tangentIndex.CompareTo(other.tangentIndex)) != 0
            || (result = colorIndex.CompareTo(other.colorIndex)) != 0
            || (result = auxIndex.CompareTo(other.auxIndex)) != 0
            || (result = vertexIndex.CompareTo(other.vertexIndex)) != 0
            || (result = _edge.X.CompareTo(other._edge.X)) != 0
            || (result = _edge.Y.CompareTo(other._edge.Y)) != 0)
        {
            return result;
        }
        return _edge.Z.CompareTo(other._edge.Z);
    }

    /// <summary>The number of vertices the key covers: one per position.</summary>
    public int VertexCount => positionIndex.Count;

    /// <summary>
    /// Reads the key's vertex data from the images into the mesh from vertex firstVertex on: positions,
    /// and the normals, tangents, texture coordinates (aux: the second set) and colours the mesh holds.
    /// </summary>
    public void WriteVertices(ImageCache images, Mesh mesh, int firstVertex)
    {
        positionIndex.ReadInto(images, mesh.GetDoubles(VertexAttribute.Position), firstVertex * 3);
        if (!normalIndex.IsEmpty && mesh.HasAttribute(VertexAttribute.Normal))
        {
            normalIndex.ReadInto(images, mesh.GetFloats(VertexAttribute.Normal), firstVertex * 3);
        }
        if (!tangentIndex.IsEmpty && mesh.HasAttribute(VertexAttribute.Tangent))
        {
            tangentIndex.ReadInto(images, mesh.GetFloats(VertexAttribute.Tangent), firstVertex * 3);
        }
        if (!texCoordIndex.IsEmpty && mesh.HasAttribute(VertexAttribute.TexCoord))
        {
            texCoordIndex.ReadInto(images, mesh.GetFloats(VertexAttribute.TexCoord), firstVertex * 2);
        }
        if (!auxIndex.IsEmpty && mesh.HasAttribute(VertexAttribute.TexCoords2))
        {
            auxIndex.ReadInto(images, mesh.GetFloats(VertexAttribute.TexCoords2), firstVertex * 2);
        }
        if (!colorIndex.IsEmpty && mesh.HasAttribute(VertexAttribute.Color))
        {
            colorIndex.ReadInto(images, mesh.GetColors(VertexAttribute.Color), firstVertex);
        }
    }
}
