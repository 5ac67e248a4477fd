/// <summary>The shadow map of one cascade and the transform into it; flag 1 marks the texture, 2 the transform.</summary>
internal sealed class CascadeParameters : GraphicsObject2
{
    private IGridSlice texture;

    private BlendMode transform = BlendMode.Identity;

    public CascadeParameters() : base("Cascade")
    {
    }

    public IGridSlice Texture
    {
        get
        {
            return texture;
        }
        set
        {
            if (texture != value)
            {
                texture = value;
                SetFlag(1L);
            }
        }
    }

    public BlendMode Transform
    {
        get
        {
            return transform;
        }
        set
        {
            if (!transform.Equals(value))
            {
                transform = value;
                SetFlag(2L);
            }
        }
    }

    public override void Release()
    {
        Texture = null;
    }
}
