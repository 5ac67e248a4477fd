/// <summary>
/// Rotations from Euler angles in a local frame.
/// </summary>
internal static class RotationUtil
{
    /// <summary>
    /// The rotation for Euler angles in radians: X is the pitch, Y the heading and Z the roll.
    /// With yUp the heading turns about the Y axis and the roll about Z; otherwise the heading
    /// turns about Z and the roll about Y. Heading applies last.
    /// </summary>
    public static Matrix3 FromEuler(Vector3 angles, bool yUp)
    {
        Vector3 x = new Vector3(1d, 0d, 0d);
        Vector3 y = new Vector3(0d, 1d, 0d);
        Vector3 z = new Vector3(0d, 0d, 1d);
        Vector3 up = yUp ? y : z;
        Vector3 forward = yUp ? z : y;
        return Matrix3.Rotation(up, angles.Y)
            .Multiply(Matrix3.Rotation(x, angles.X))
            .Multiply(Matrix3.Rotation(forward, angles.Z));
    }
}
