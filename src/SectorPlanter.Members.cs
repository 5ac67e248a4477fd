using System;

internal sealed partial class SectorPlanter
{
    ViewFrame IHasPrimary.Primary
    {
        get { return this.Source4; }
        set { this.Source4 = value; }
    }
}
