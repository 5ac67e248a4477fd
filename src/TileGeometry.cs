/// <summary>
/// The placement of a flat terrain tile and the material its terrain layers draw with.
/// </summary>
internal sealed class TileGeometry
{
    public Matrix3 Transform = Matrix3.Identity;

    public TerrainMaterial Material;

    public void Bind(TerrainMaterial material)
    {
        this.Material = material;
    }
}
