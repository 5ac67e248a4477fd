/// <summary>
/// The shadow block of the terrain effect, bound from the tessellation level up. The cascade maps
/// and transforms travel in the effect's <see cref="RenderOptions"/>, so this block only takes part
/// in the dirty-flag and release protocol of its effect.
/// </summary>
internal sealed class ShadowState : GraphicsObject2
{
    public ShadowState() : base("Shadow")
    {
    }

    public override void Release()
    {
    }
}
