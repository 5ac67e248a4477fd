/// <summary>A source of sky colors sampled by direction, versioned so that renderers rebuild on change.</summary>
internal interface ISkySource : IRectangle, IComparableKey
{
    /// <summary>Moves whenever the source's settings change.</summary>
    int Version { get; }

    double Fov { get; }

    double Bottom { get; }

    /// <summary>Brightness scale of the samples; 1 for plain 8-bit colors.</summary>
    double Scale { get; }

    int MaxLevel { get; }

    int Mode { get; }

    /// <summary>Packed color in direction (elevation, azimuth), both in degrees.</summary>
    long SamplePixel(double elevation, double azimuth);

    /// <summary>Takes the pending settings for the next samples; returns the source to sample.</summary>
    ISkySource Snapshot();
}
