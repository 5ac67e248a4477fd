internal partial struct RenderCommand
{
    public bool Equals(RenderCommand other)
    {
        return Layer == other.Layer && Scale == other.Scale && (object)Node == (object)other.Node && Bounds.Equals(other.Bounds) && Offset.Equals(other.Offset);
    }

    public override bool Equals(object obj)
    {
        return obj is RenderCommand other && Equals(other);
    }

    public override int GetHashCode()
    {
        return System.HashCode.Combine(Layer, Scale, Node, Bounds, Offset);
    }

    /// <summary>Commands are drawn by layer, lower layers first.</summary>
    public int CompareTo(RenderCommand other)
    {
        return Layer.CompareTo(other.Layer);
    }
}
