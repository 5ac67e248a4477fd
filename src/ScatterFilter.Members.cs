using System;

internal sealed partial class ScatterFilter
{
    ViewFrame IHasPrimary.Primary
    {
        get { return this.Primary; }
        set { this.Primary = value; }
    }

    CameraSettings IHasTertiary.Tertiary
    {
        get { return this.Curve; }
        set { this.Curve = value; }
    }

    float IFloatScalar.Ratio
    {
        get { return this.Threshold; }
        set { this.Threshold = value; }
    }

    float IFilter.Single
    {
        get { return this.Radius; }
        set { this.Radius = value; }
    }
}
