using System;

internal sealed partial class ShadowSampler
{
    ViewFrame IHasPrimary.Primary
    {
        get { return this.Region; }
        set { this.Region = value; }
    }

    CameraSettings IHasTertiary.Tertiary
    {
        get { return this.Filter; }
        set { this.Filter = value; }
    }

    float IFloatScalar.Ratio
    {
        get { return this.Threshold; }
        set { this.Threshold = value; }
    }

    float IFilter.Single
    {
        get { return this.MinDistance; }
        set { this.MinDistance = value; }
    }

    bool IResettable.IsAtEnd
    {
        get { return this.IsActive; }
    }
}
