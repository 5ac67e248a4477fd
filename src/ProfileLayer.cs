/*
 * Pose layer fed with camera poses. FillProfile turns each pose's latitude and longitude into a
 * model position and builds the altitude from the pose height, a vertical shift and a fixed
 * offset. Heading comes from the pose, and pitch and roll come from the tilt model or are zero
 * when there is none.
 */
#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

internal sealed class ProfileLayer : PoseLayer<CameraPose>
{
    #region Fields

    private double heightOffset;

    private bool groundRelative;

    private TiltModel tilt;

    #endregion
    #region Properties

    protected override int SampleCount
    {
        get
        {
            int count;
            count = base.SampleCount;
            // Adds the base count when not ground relative, and adds the tilt model's count when
            // one is set.
            if (!groundRelative)
                count += ((PresentationLayer) (this)).BaseCount;
            if (tilt != null)
                count += tilt.Count;
            return count;
        }
    }

    #endregion
    #region Methods

    protected override void FillProfile(CameraPose pose, PositionState position, OrientationState orientation)
    {
        LatLon location;
        Vector3 point;
        double shift;
        GeocentricTransform frame = ((PresentationLayer) (this)).Model.Frame;
        location = new LatLon(pose.Latitude, pose.Longitude);
        point = ((PresentationLayer) (this)).Model.Solve(location);
        // The corner passed to the vertical shift depends on groundRelative.
        shift = frame.GetVerticalShift(location, groundRelative ? Corner.BottomLeft : Corner.BottomRight);
        // For example, a height of 100, a shift of 5 and an offset of 2 give an altitude of 107.
        position.Altitude = pose.Height + shift + this.heightOffset;
        position.Position = point.Scale((double) LayerSet.ScaleForCount(InputSource.Layout.Count));
        orientation.Heading = pose.Heading;
        if (tilt == null)
        {
            orientation.Pitch = 0.0;
            orientation.Roll = 0.0;
            return;
        }
        Vector3 angles = this.tilt.ComputeTilt(frame, position.Geocentric, pose.Heading, groundRelative);
        orientation.Pitch = angles.X;
        orientation.Roll = angles.Y;
    }

    #endregion
}


#endregion
