using System;

internal sealed partial class RayTracedSampler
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

    double RangeTarget.Scalar
    {
        get { return this.Radius; }
        set { this.Radius = value; }
    }
}
