using System;

/// <summary>The transforms the cameras and shadow maps build (column vectors: p' = M p).</summary>
internal partial struct Matrix42
{
    public static Matrix42 Translation(Vector3 offset) => FromTranslation(offset);

    public static Matrix42 Translation(double x, double y, double z)
        => new Matrix42(1d, 0d, 0d, x, 0d, 1d, 0d, y, 0d, 0d, 1d, z, 0d, 0d, 0d, 1d);

    public static Matrix42 Scaling(double sx, double sy, double sz, double sw) => Create(sx, sy, sz, sw);

    /// <summary>The rotation by <paramref name="angle"/> radians about the unit axis (counter-clockwise looking down the axis).</summary>
    public static Matrix42 Rotation(Vector3 axis, double angle)
    {
        double c = Math.Cos(angle), s = Math.Sin(angle), t = 1d - c;
        double x = axis.X, y = axis.Y, z = axis.Z;
        return new Matrix42(
            t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0d,
            t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0d,
            t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0d,
            0d, 0d, 0d, 1d);
    }

    /// <summary>
    /// The view matrix of an eye looking at target: x is right, y up and the view direction is -z, or
    /// +z when <paramref name="leftHanded"/>.
    /// </summary>
    public static Matrix42 LookAt(Vector3 eye, Vector3 target, Vector3 up, bool leftHanded)
    {
        Vector3 forward = target.Subtract(eye).Normalize();
        Vector3 right = leftHanded ? up.Cross(forward).Normalize() : forward.Cross(up).Normalize();
        Vector3 upward = leftHanded ? forward.Cross(right) : right.Cross(forward);
        Vector3 back = leftHanded ? forward : forward.Negate();
        return new Matrix42(
            right.X, right.Y, right.Z, -right.Dot(eye),
            upward.X, upward.Y, upward.Z, -upward.Dot(eye),
            back.X, back.Y, back.Z, -back.Dot(eye),
            0d, 0d, 0d, 1d);
    }

    /// <summary>
    /// The perspective projection with vertical field of view <paramref name="fovY"/> (radians) onto depth 0 at
    /// near and 1 at far, or 1 at near and 0 at far when <paramref name="reversedDepth"/>.
    /// </summary>
    public static Matrix42 Perspective(double fovY, double aspect, double near, double far, bool reversedDepth, bool leftHanded)
    {
        double yScale = 1d / Math.Tan(fovY * 0.5);
        double xScale = yScale / aspect;
        double n = reversedDepth ? far : near;
        double f = reversedDepth ? near : far;
        double zScale = f / (f - n);
        double sign = leftHanded ? 1d : -1d;
        return new Matrix42(
            xScale, 0d, 0d, 0d,
            0d, yScale, 0d, 0d,
            0d, 0d, sign * zScale, -n * zScale,
            0d, 0d, sign, 0d);
    }
}
