/// <summary>
/// The altitude ranges in which layers mask, blend or hide the terrain, and the light direction
/// used for shading.
/// </summary>
internal sealed class LayerFilter
{
    public UnitMap MaskRange = UnitMap.Everything;

    public UnitMap AlphaRange = UnitMap.Everything;

    public UnitMap HiddenRange = UnitMap.Everything;

    public Vector3 LightDirection;
}
