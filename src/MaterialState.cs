/// <summary>
/// The material block of the model effect. Materials bind their own textures and constants, so this
/// block only takes part in the dirty-flag and release protocol of its effect.
/// </summary>
internal sealed class MaterialState : GraphicsObject2
{
    public MaterialState() : base("Material")
    {
    }

    public override void Release()
    {
    }
}
