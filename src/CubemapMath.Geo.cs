static partial class CubemapMath
{
    /// <summary>The cube vector of the face coordinates (<paramref name="u"/>, <paramref name="v"/>).</summary>
    public static Vector3 FaceUvToVector(double u, double v, Orientation face, int size = DefaultSize) => FaceToCube(u, v, face, size);

    public static Vector3 FaceToCubeCoord(double u, double v, Orientation face, int size = DefaultSize) => FaceToCube(u, v, face, size);

    public static Edge IntFaceToCubeCoord(int u, int v, Orientation face, int size = DefaultSize) => FaceToCube(u, v, face, size);
}
