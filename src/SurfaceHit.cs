/// <summary>A hit on a surface: the point and normal where the pick ray met it, and the part hit.</summary>
internal sealed class SurfaceHit : HitResult
{
    public readonly Vector3 Position;
    public readonly Vector3 Normal;
    public readonly object Owner;
    public readonly int Index;

    public SurfaceHit(double distance, Vector3 position, Vector3 normal, object owner, int index, HitResult parent) : base(distance, ValueFlags.Surface, parent)
    {
        Position = position;
        Normal = normal;
        Owner = owner;
        Index = index;
    }
}
