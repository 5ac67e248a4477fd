using System;

/// <summary>
/// Where a pose layer stands: its model point scaled to the sample units of the attached layout,
/// and its altitude.
/// </summary>
internal sealed class PositionState
{
    private readonly PresentationLayer owner;

    internal PositionState(PresentationLayer owner)
    {
        this.owner = owner;
    }

    /// <summary>The model point, in sample units of the attached layout.</summary>
    public Vector3 Position { get; set; }

    /// <summary>The height above the ellipsoid.</summary>
    public double Altitude { get; set; }

    /// <summary>The position in model units (Position scaled back from sample units).</summary>
    public Vector3 ModelPoint
    {
        get { return Position.Scale((double) LayerSet.GetElevation(owner.InputSource.Layout.Count)); }
    }

    /// <summary>The geocentric point at the position's location and altitude.</summary>
    public Vector3 Geocentric
    {
        get
        {
            IMathModel model = owner.Model;
            Vector3 point = ModelPoint;
            return model.Frame.ToGeocentric(model.Build(point.X, point.Y, point.Z), Altitude);
        }
    }
}
