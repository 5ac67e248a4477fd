using System;

internal sealed partial class ScreenSurface
{
    ViewFrame IHasPrimary.Primary
    {
        get { return this.Transform; }
        set { this.Transform = value; }
    }

    CameraSettings IHasTertiary.Tertiary
    {
        get { return this.Occluder; }
        set { this.Occluder = value; }
    }
}
