using System;

/// <summary>Picking against the object's world-space bounds.</summary>
internal sealed partial class TerrainObject : IRayTarget
{
    object IRayTarget.Owner
    {
        get { return this; }
    }

    int IRayTarget.Index
    {
        get { return 0; }
    }

    /// <summary>
    /// The distance from the point to the bounds less the margin (never below 0), or maxDistance when
    /// that is nearer or the bounds are empty.
    /// </summary>
    public double HitDistance(Vector3 point, double maxDistance, double margin)
    {
        Matrix42 inverse = this.Bounds.Matrix.Inverted;
        Vector3 local = inverse.Transform(point, 1d);
        if (local.IsNaN || double.IsInfinity(local.X) || double.IsInfinity(local.Y) || double.IsInfinity(local.Z))
        {
            return maxDistance;
        }

        Vector3 clamped = new Vector3(Math.Clamp(local.X, -0.5, 0.5), Math.Clamp(local.Y, -0.5, 0.5), Math.Clamp(local.Z, -0.5, 0.5));
        double distance = Math.Max(0d, point.Subtract(this.Bounds.Matrix.Transform(clamped, 1d)).Length - margin);
        return Math.Min(distance, maxDistance);
    }

    /// <summary>Slab test of the ray against the bounds, done in the unit cube's space.</summary>
    public bool Intersect(Box ray, out Vector3 position, out Vector3 normal, double maxDistance)
    {
        position = Vector3.Zero;
        normal = Vector3.Zero;
        Matrix42 inverse = this.Bounds.Matrix.Inverted;
        Vector3 origin = inverse.Transform(ray.Origin, 1d);
        Vector3 direction = inverse.Transform(ray.Direction, 0d);
        if (origin.IsNaN || direction.IsNaN)
        {
            return false;
        }

        double near = double.NegativeInfinity, far = double.PositiveInfinity;
        int axis = -1;
        for (int i = 0; i < 3; i++)
        {
            double o = i == 0 ? origin.X : i == 1 ? origin.Y : origin.Z;
            double d = i == 0 ? direction.X : i == 1 ? direction.Y : direction.Z;
            if (d == 0d)
            {
                if (o < -0.5 || o > 0.5)
                {
                    return false;
                }

                continue;
            }

            double t0 = (-0.5 - o) / d, t1 = (0.5 - o) / d;
            if (t0 > t1)
            {
                (t0, t1) = (t1, t0);
            }

            if (t0 > near)
            {
                near = t0;
                axis = i;
            }

            far = Math.Min(far, t1);
        }

        double t = near >= 0d ? near : far;
        if (axis < 0 || near > far || t < 0d || t * ray.Direction.Length > maxDistance)
        {
            return false;
        }

        position = ray.PointAt(t);
        if (near < 0d)
        {
            // The ray starts inside the bounds: the hit faces back along the ray.
            normal = ray.Direction.Negate().Normalized();
            return true;
        }

        double sign = (axis == 0 ? direction.X : axis == 1 ? direction.Y : direction.Z) > 0d ? -1d : 1d;
        Vector3 face = new Vector3(axis == 0 ? sign : 0d, axis == 1 ? sign : 0d, axis == 2 ? sign : 0d);
        normal = this.Bounds.Matrix.Transform(face, 0d).Normalized();
        return true;
    }
}
