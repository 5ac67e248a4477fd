/// <summary>Measures distances from a collision shape to a point or to another shape.</summary>
internal interface IMeasureCalculator
{
    /// <summary>The distance to the point, clamped to [minDistance, maxDistance].</summary>
    double SweepDistance(Vector3 point, double maxDistance = double.MaxValue, double minDistance = 0);

    /// <summary>
    /// The distance to another shape placed by transform (from this shape's space into the other's),
    /// or maxDistance when it is not nearer.
    /// </summary>
    double SweepCollider(IMeasureCalculator other, Affine3d transform, double maxDistance = double.MaxValue, double minDistance = 0, double margin = 0, IPathCommands path = null);

    /// <summary>Casts the ray (direction scaled to unit length per distance) up to maxDistance: the nearest hit and its normal.</summary>
    bool RayCast(Box ray, out Vector3 hitPoint, out Vector3 normal, double maxDistance = double.MaxValue);
}
