internal sealed partial class ShadowCascade
{
    /// <summary>Cascade <paramref name="index"/> of a shadow map, empty until its first Compute.</summary>
    public ShadowCascade(int index)
    {
        this.index = index;
        shadowTexture = new ProximityCollector();
        projection = new ThresholdRefiner();
        lightData = new MarchingTetrahedra();
        viewport = new HullBuilder();
        Reset();
    }
}
