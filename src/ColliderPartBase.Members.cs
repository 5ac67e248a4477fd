internal partial class ColliderPartBase
{
    /// <summary>
    /// The distance between two parts, transform mapping the first part's space into the second's,
    /// measured in the first part's space; maxDistance when they are not nearer. Pairs whose bounding
    /// spheres lie farther apart than maxDistance plus the margin are skipped; otherwise the inner
    /// shapes are measured, then the children of either side.
    /// </summary>
    private static double SweepPair(ColliderPartBase first, ColliderPartBase second, Affine3d transform, double maxDistance, double minDistance, double margin, IPathCommands path, int depth)
    {
        if (!first.extent.IsEmpty && !second.extent.IsEmpty)
        {
            Bounds3 other = transform.InverseTransformCircle(second.extent);
            double gap = first.extent.Center.Subtract(other.Center).Length - first.extent.Radius - other.Radius;
            if (gap - margin >= maxDistance)
            {
                return maxDistance;
            }
        }
        IMeasureCalculator firstShape = first.inner as IMeasureCalculator;
        IMeasureCalculator secondShape = second.inner as IMeasureCalculator;
        if (firstShape != null && secondShape != null)
        {
            maxDistance = MathUtil.Min(maxDistance, firstShape.SweepCollider(secondShape, transform, maxDistance, minDistance, margin, path));
        }
        if (maxDistance > minDistance && first.children != null)
        {
            maxDistance = SweepChildrenOfFirst(first, second, transform, minDistance, maxDistance, margin, path, depth + 1);
        }
        if (maxDistance > minDistance && second.children != null)
        {
            maxDistance = SweepChildrenOfSecond(first, second, transform, minDistance, maxDistance, margin, path, depth + 1);
        }
        return MathUtil.Max(minDistance, maxDistance);
    }
}
