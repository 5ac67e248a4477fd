/// <summary>A sky map placed on the view sphere: its direction (elevation, azimuth) and how it is set up.</summary>
internal interface IRectangle
{
    /// <summary>Elevation in degrees.</summary>
    double Left { get; }

    /// <summary>Azimuth in degrees.</summary>
    double Top { get; }

    /// <summary>Sets the direction, the diameter in degrees and the zoom.</summary>
    void Configure(double elevation, double azimuth, double diameter, double zoom = 1.0);
}
