internal sealed partial class GeocentricTransform
{
    /// <summary>The radius of the sphere that holds the body: the semi-major axis.</summary>
    public double Radius => semiMajorAxis;
}
