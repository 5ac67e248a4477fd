/// <summary>
/// Supplies the heightmap of a terrain layer; the layer borrows it and disposes it on release.
/// </summary>
internal abstract class HeightmapProvider : DisposableBase
{
    protected HeightmapProvider() : base(false)
    {
    }
}
