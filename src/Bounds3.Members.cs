using System;

internal partial struct Bounds3
{
    /// <summary>The smallest sphere holding this sphere and a sphere of the given radius around the point.</summary>
    public Bounds3 Include(Vector3 point, double radius) => Union(new Bounds3(point, radius));
}
