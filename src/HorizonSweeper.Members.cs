using System;

internal sealed partial class HorizonSweeper
{
    ViewFrame IHasPrimary.Primary
    {
        get { return this.Projection; }
        set { this.Projection = value; }
    }

    CameraSettings IHasTertiary.Tertiary
    {
        get { return this.DistanceMetric; }
        set { this.DistanceMetric = value; }
    }

    float IFloatScalar.Ratio
    {
        get { return this.Tolerance; }
        set { this.Tolerance = value; }
    }

    float IFilter.Single
    {
        get { return this.MinimumDepth; }
        set { this.MinimumDepth = value; }
    }

    bool IResettable.IsAtEnd
    {
        get { return this.IsReady; }
    }
}
