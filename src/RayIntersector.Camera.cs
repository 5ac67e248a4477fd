internal sealed partial class RayIntersector
{
    /// <summary>The first hit of the ray on the surface (Raycast).</summary>
    public PlantTransform Intersect(Box ray, Flags3 flags) => this.Raycast(ray, flags);
}
