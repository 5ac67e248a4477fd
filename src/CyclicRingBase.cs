/// <summary>
/// Topology for a closed ring whose last vertex wraps back to the first, so edges equal vertices in
/// number and every neighbour lookup is taken modulo points.Length.
/// </summary>
internal abstract class CyclicRingBase :  TopologyBase
{
    /* member declarations */
    protected int CurrentIndex;
    /* getters and setters */
    public sealed override int EdgeCount {get{return VertexCount;}}

    /* public methods */
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        // CurrentIndex restarts at the last vertex after decoding, as in the constructor.
        CurrentIndex = VertexCount - 1;
        
        return this;
    }

    public sealed override Size2 SampleAt(int index)
    {
        // Edge i joins vertex i to i + 1, wrapping: with 4 points SampleAt(3) is (3, 0).
        return new Size2(index, (index + 1) % points.Length);
    }

    public sealed override int CountAt(int index)
    {
        return (index + 1) % points.Length;
    }

    public sealed override int IndexOf(int index)
    {
        // Adding points.Length before the modulo keeps the result non-negative: with 4 points
        // IndexOf(0) is 3.
        return (index + points.Length - 1) % points.Length;
    }

    public sealed override Size2 PointAt(int index)
    {
        int count = points.Length;
        
        // Previous and next vertex; with 4 points PointAt(0) is (3, 1).
        return new Size2((index + count - 1) % count, (index + 1) % count);
    }

    /* constructors */
    protected  CyclicRingBase(ReadContext context) : base(context)
    {
    }

    protected  CyclicRingBase(ReadContext context, bool inverted, Point2[] vertices, CoordinateSystem coordinates, ArrayReader metadata, 
                double[][] values) : base(context, inverted, vertices, coordinates, metadata, values)
    {
        CurrentIndex = VertexCount - 1;
    }

}
