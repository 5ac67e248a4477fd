internal partial struct Box
{
    /// <summary>The ray parameter of the projection of the point (x, y, z).</summary>
    public double Project(double x, double y, double z) => Project(new Vector3(x, y, z));
}
