/// <summary>The ground a camera moves over: its bounds, and rays and points projected onto it.</summary>
internal interface ICalculator
{
    /// <summary>The bounds of the ground.</summary>
    Bounds3 Bounds { get; }

    /// <summary>Whether the ground's bounds enclose a whole body, so distances are measured from them.</summary>
    bool HasBounds { get; }

    /// <summary>The point moved onto the ground, <paramref name="offset"/> above it.</summary>
    Vector3 Project(Vector3 point, double offset);

    /// <summary>The distance from the point to the ground.</summary>
    double MeasureDistance(Vector3 point);

    /// <summary>Casts the ray at the ground; false when it misses.</summary>
    bool TryRaycast(Box ray, out Vector3 position, out Vector3 normal, out Vector3 surfaceNormal);

    /// <summary>The ground's up direction at the point; false when the point can't be projected.</summary>
    bool TryProject(Vector3 point, out Vector3 up);
}
