using System;

static partial class CubemapMath
{
    /// <summary>The cube point of face coordinates (u, v) on the face.</summary>
    public static Edge FaceCoordToVector(int u, int v, Orientation face, int size = DefaultSize) => FaceToCube(u, v, face, size);

    public static Vector3 FaceCoordToVector(double u, double v, Orientation face, int size = DefaultSize) => FaceToCube(u, v, face, size);

    /// <summary>The face coordinate of a point on the cube surface, rounded to the integral grid.</summary>
    public static CubeCoord IntVectorToCubeCoord(Vector3 point, int size = DefaultSize) =>
        IntPointToCubeCoord((int)Math.Round(point.X), (int)Math.Round(point.Y), (int)Math.Round(point.Z), size);

    /// <summary>The cube point of face coordinates (u, v), wrapping onto adjacent faces.</summary>
    public static Edge FaceCoordToCube(int u, int v, Orientation face, int size = DefaultSize) => FaceToCube(u, v, face, size);

    public static Vector3 FaceCoordToCube(double u, double v, Orientation face, int size = DefaultSize) => FaceToCube(u, v, face, size);

    public static Edge IntFaceCoordToVector(int u, int v, Orientation face, int size = DefaultSize) => FaceToCube(u, v, face, size);

    public static Edge FaceToVector(int u, int v, Orientation face, int size) => FaceToCube(u, v, face, size);
}

static partial class CubemapMath
{
    /// <summary>The cube-space box covered by a face rectangle (Right and Bottom inclusive).</summary>
    public static CubeBounds RectBounds(CubemapRect rect, int size = DefaultSize)
        => CubeBounds.FromCorners(FaceToCube(rect.Left, rect.Top, rect.Face, size), FaceToCube(rect.Right, rect.Bottom, rect.Face, size));
}
