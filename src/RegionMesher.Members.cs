using System;

internal sealed partial class RegionMesher
{
    ViewFrame IHasPrimary.Primary
    {
        get { return this.Viewpoint; }
        set { this.Viewpoint = value; }
    }

    CameraSettings IHasTertiary.Tertiary
    {
        get { return this.Quality; }
        set { this.Quality = value; }
    }

    float IFloatScalar.Ratio
    {
        get { return this.ViewDistance; }
        set { this.ViewDistance = value; }
    }
}
