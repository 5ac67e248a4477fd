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
}
