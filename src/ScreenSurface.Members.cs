using System;

internal sealed partial class ScreenSurface
{
    /// <summary>Creates the per-refresh copies that Refresh fills from Transform and Occluder.</summary>
    public ScreenSurface()
    {
        frame = new ViewFrame();
        camera = new CameraSettings();
    }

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
