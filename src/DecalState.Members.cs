internal sealed partial class DecalState
{
    /// <summary>The decal texture (DecalTexture).</summary>
    public IGridSlice Texture
    {
        set { DecalTexture = value; }
    }
}
