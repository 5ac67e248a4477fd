using System;

/// <summary>
/// Flags of a terrain layer: Critical ranks the layer first, NoShadows keeps it from receiving
/// shadows.
/// </summary>
[Flags]
internal enum TerrainLayerFlags
{
    None = 0,
    Critical = 1,
    NoShadows = 2,
}
