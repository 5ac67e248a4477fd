/*
 * Pose layer fed with aircraft states. The position is the model's solution for latitude and
 * longitude, scaled by a factor chosen from the input layout count. Altitude, heading, pitch and
 * roll are copied straight from the state.
 */
#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

internal sealed class SampleLayer : PoseLayer<AircraftState>
{
    #region Methods

    protected override void FillSample(AircraftState state, PositionState position, OrientationState orientation)
    {
        Vector3 point;
        point = ((PresentationLayer) (this)).Model.Solve(new LatLon(state.latitude, state.longitude));
        position.Altitude = state.altitude;
        position.Position = point.Scale((double) LayerSet.ScaleForCount(InputSource.Layout.Count));
        orientation.Heading = state.heading;
        orientation.Pitch = state.pitch;
        orientation.Roll = state.roll;
    }

    #endregion
}


#endregion
