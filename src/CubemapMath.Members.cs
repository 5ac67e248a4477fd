using System;

static partial class CubemapMath
{
    /// <summary>The cube point of face coordinates (u, v) on the face.</summary>
    public static Edge FaceCoordToVector(int u, int v, Orientation face, int size = DefaultSize) => FaceToCube(u, v, face, size);

    public static Vector3 FaceCoordToVector(double u, double v, Orientation face, int size = DefaultSize) => FaceToCube(u, v, face, size);

    /// <summary>The face coordinate of a point on the cube surface, rounded to the integral grid.</summary>
    public static CubeCoord IntVectorToCubeCoord(Vector3 point, int size = DefaultSize) =>
        IntPointToCubeCoord((int)Math.Round(point.X), (int)Math.Round(point.Y), (int)Math.Round(point.Z), size);
}
