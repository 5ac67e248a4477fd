/// <summary>The shadow map's settings under the names of the interfaces it offers to the renderer.</summary>
internal sealed partial class CascadedShadowMap
{
    ViewFrame IHasPrimary.Primary
    {
        get { return Target; }
        set { Target = value; }
    }

    CameraSettings IHasTertiary.Tertiary
    {
        get { return ProjectionInfo; }
        set { ProjectionInfo = value; }
    }

    float IFilter.Single
    {
        get { return ShadowBias; }
        set { ShadowBias = value; }
    }

    float IFloatScalar.Ratio
    {
        get { return ShadowSoftness; }
        set { ShadowSoftness = value; }
    }

    bool IFlagA.IsArmed
    {
        get { return Stabilized; }
        set { Stabilized = value; }
    }
}
