/// <summary>A surface a pick ray can be intersected with.</summary>
internal interface IRayTarget
{
    /// <summary>The owner of the surface, reported with a hit.</summary>
    object Owner { get; }

    /// <summary>The part of the owner the surface is, reported with a hit.</summary>
    int Index { get; }

    /// <summary>Whether the ray meets the surface within <paramref name="maxDistance"/>, and where.</summary>
    bool Intersect(Box ray, out Vector3 position, out Vector3 normal, double maxDistance);
}
