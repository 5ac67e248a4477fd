internal sealed partial class TerrainTechnique
{
    /// <summary>A terrain effect for the given feature level; its parameter slots stay -1 until BindBuffer.</summary>
    public TerrainTechnique(Edge2 level) : base("Terrain/" + level)
    {
        this.level = level;
        Camera = new CameraState();
        Decal = new DecalState();
        Environment = new LightingState();
        Terrain = new TerrainMaterial();
        Shadow = new ShadowState();
        Material2 = new RenderOptions();
        Highlight = new TerrainTexture();
        bounds = UnitMap.Everything;
        vertexBlend = FloatVector4.Zero;
        layerBlendSlot = -1;
        highlightSlot = -1;
        vertexBlendSlot = -1;
    }
}
