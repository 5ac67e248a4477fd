internal sealed partial class ModelCollider
{
    /// <summary>
    /// The nearest triangle the ray meets before maxDistance (in units of the ray direction), with the
    /// hit point and the unit normal of the triangle facing the ray; segments and points are not hit.
    /// </summary>
    public bool RayCast(Box ray, out Vector3 hitPoint, out Vector3 normal, double maxDistance = double.MaxValue)
    {
        hitPoint = Vector3.Zero;
        normal = Vector3.Zero;
        IReadOnlyArray<Edge> list = Triangles;
        if (list == null)
        {
            return false;
        }
        Vector3[] points = triangles.points;
        double best = maxDistance;
        bool hit = false;
        for (int i = 0; i < list.Count; i++)
        {
            Edge triangle = list.GetAt(i);
            Vector3 a = points[triangle.V0], b = points[triangle.V1], c = points[triangle.V2];
            Vector3 weights;
            double t = GeometryUtil.RayTriangle(ray.Origin, ray.Direction, a, b, c, out weights);
            if (t >= 0d && t < best)
            {
                best = t;
                hit = true;
                hitPoint = ray.PointAt(t);
                normal = b.Subtract(a).Cross(c.Subtract(a)).Normalized();
                if (normal.Dot(ray.Direction) > 0d)
                {
                    normal = normal.Multiply(-1d);
                }
            }
        }
        return hit;
    }
}
