using System;

internal sealed partial class LodSelector
{
    ViewFrame IHasPrimary.Primary
    {
        get { return this.ViewSource; }
        set { this.ViewSource = value; }
    }

    CameraSettings IHasTertiary.Tertiary
    {
        get { return this.Filter; }
        set { this.Filter = value; }
    }

    double RangeTarget.Scalar
    {
        get { return this.Zoom; }
        set { this.Zoom = value; }
    }

    bool IFlagB.IsLatched
    {
        get { return this.Detailed; }
        set { this.Detailed = value; }
    }

    ITree IGridView.Source6
    {
        get { return this.Tree; }
    }

    int IGridView.Index
    {
        get { return this.LodLevel; }
    }
}
