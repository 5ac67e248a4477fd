using System;

/// <summary>How a model node is treated when a scene is scanned, collided and queried.</summary>
[Flags]
internal enum ScanFlags : int
{
    None = 0,
    Group = 1,
    Container = 2,
    HasBounds = 4,
    Lines = 8,
    NoCollide = 16,
    NoSpatialQuery = 32,
    Terrain = 64,
    ComplexGeometry = 128,
}
