/// <summary>
/// A model element placed in a scene for collision: the element's collision shape under the
/// placement (element space into the instance's), used only while flagged Collidable.
/// </summary>
internal sealed class ColliderInstance : IMeasureCalculator
{
    public ColliderInstance(IModelNode element, Affine3d placement, ObjectDrawFlags flags)
    {
        Element = element;
        Placement = placement;
        Flags = flags;
    }

    public IModelNode Element { get; }

    public Affine3d Placement { get; }

    public ObjectDrawFlags Flags { get; }

    private IMeasureCalculator Shape
    {
        get
        {
            return Element == null || (Flags & ObjectDrawFlags.Collidable) == 0 ? null : Element.Container as IMeasureCalculator;
        }
    }

    public double SweepDistance(Vector3 point, double maxDistance = double.MaxValue, double minDistance = 0)
    {
        IMeasureCalculator shape = Shape;
        return shape == null ? maxDistance : MeshUtil.SphereSweepHit(point, maxDistance, minDistance, shape, Placement);
    }

    public double SweepCollider(IMeasureCalculator other, Affine3d transform, double maxDistance = double.MaxValue, double minDistance = 0, double margin = 0, IPathCommands path = null)
    {
        IMeasureCalculator shape = Shape;
        if (shape == null || maxDistance <= minDistance)
        {
            return maxDistance;
        }
        double localMin = Placement.UnscaleLength(minDistance);
        double localMax = maxDistance == double.MaxValue ? double.MaxValue : MathUtil.Max(Placement.UnscaleLength(maxDistance), localMin + MathUtil.Ulp(localMin));
        double hit = shape.SweepCollider(other, Placement.Compose(transform), localMax, localMin, Placement.UnscaleLength(margin), path);
        return hit >= localMax ? maxDistance : MathUtil.Clamp(Placement.ScaleLength(hit), minDistance, maxDistance);
    }

    public bool RayCast(Box ray, out Vector3 hitPoint, out Vector3 normal, double maxDistance = double.MaxValue)
    {
        IMeasureCalculator shape = Shape;
        double localMax = maxDistance == double.MaxValue ? double.MaxValue : Placement.UnscaleLength(maxDistance);
        if (shape == null || !shape.RayCast(Placement.TransformBox(ray), out hitPoint, out normal, localMax))
        {
            hitPoint = Vector3.Zero;
            normal = Vector3.Zero;
            return false;
        }
        hitPoint = Placement.TransformPoint(hitPoint);
        normal = Placement.InverseTransformDirection(normal).Normalized();
        return true;
    }
}
