/// <summary>A collision shape with nothing in it: it is never hit and has no extent.</summary>
internal sealed class EmptyCollider : ICollisionShape, IMeasureCalculator, IMeasureSource
{
    internal static readonly EmptyCollider Instance = new EmptyCollider();

    private EmptyCollider()
    {
    }

    public Bounds32 Transform => Bounds32.Empty;

    public bool IsTransformed => false;

    public Vector3 Center => Vector3.Zero;

    public Bounds3 Extent => Bounds3.Empty;

    /// <summary>None: an empty shape has no triangles, segments or points.</summary>
    public IReadOnlyArray<Edge> Triangles => null;

    public IReadOnlyArray<Size2> Segments => null;

    public IReadOnlyArray<int> Indices => null;

    public double GetRange(Box box, out Interval range)
    {
        range = Interval.Empty;
        return -1;
    }

    public ISerializable Source() => null;

    public IReadOnlyArray<Vector3> GetPoints(int kind = 0) => new ArrayList<Vector3>(0);

    public Boundaries<Bounds32> GetTransforms(int kind = 0) => default(Boundaries<Bounds32>);

    public double SweepDistance(Vector3 point, double maxDistance = double.MaxValue, double minDistance = 0) => maxDistance;

    public double SweepCollider(IMeasureCalculator other, Affine3d transform, double maxDistance = double.MaxValue, double minDistance = 0, double margin = 0, IPathCommands path = null) => maxDistance;

    public bool RayCast(Box ray, out Vector3 hitPoint, out Vector3 normal, double maxDistance = double.MaxValue)
    {
        hitPoint = Vector3.Zero;
        normal = Vector3.Zero;
        return false;
    }
}
