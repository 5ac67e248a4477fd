using System;

static partial class CubemapMath
{
    /// <summary>The cube point of face coordinates (u, v) on the face.</summary>
    public static Edge FaceCoordToVector(int u, int v, Orientation face, int size = DefaultSize) => FaceToCube(u, v, face, size);

    public static Vector3 FaceCoordToVector(double u, double v, Orientation face, int size = DefaultSize) => FaceToCube(u, v, face, size);
}
