using System;

internal sealed partial class ProximityCollector
{
    ViewFrame IHasPrimary.Primary
    {
        get { return this.Volume; }
        set { this.Volume = value; }
    }

    double RangeTarget.Scalar
    {
        get { return this.Radius; }
        set { this.Radius = value; }
    }
}
