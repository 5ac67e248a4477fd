using System;

/// <summary>
/// A reference frame made of a center point and three axes.
/// </summary>
internal sealed partial class ViewFrame {
    /// <summary>
    /// All four vectors start as zero. The axes are not valid until they are assigned, and ToWorld
    /// returns the zero vector until then.
    /// </summary>
    private Vector3 axisX;
    private Vector3 center;
    private Vector3 axisY;
    private Vector3 axisZ;

    /// <summary>
    /// Creates a new <see cref="ViewFrame"/> with default-valued properties.
    /// </summary>
    public ViewFrame() {
        axisX = Vector3.Zero;
        center = Vector3.Zero;
        axisY = Vector3.Zero;
        axisZ = Vector3.Zero;
    }

    /// <summary>
    /// The X axis of the frame; normalized on assignment.
    /// </summary>
    public Vector3 AxisX {
        get { return axisX; }
        // Normalize makes the axis a unit length, so the dot products in ToWorld are projections
        // onto that axis. The result for a zero vector depends on Normalize.
        set { axisX = value.Normalize(); }
    }

    /// <summary>
    /// The center point of the frame.
    /// </summary>
    public Vector3 Center {
        get { return center; }
        set { center = value; }
    }

    /// <summary>
    /// Sets the Y axis of the frame; normalized on assignment.
    /// </summary>
    public Vector3 AxisY {
        set { axisY = value.Normalize(); }
    }

    /// <summary>
    /// Sets the Z axis of the frame; normalized on assignment.
    /// </summary>
    public Vector3 AxisZ {
        set { axisZ = value.Normalize(); }
    }

    /// <summary>
    /// Calculates the distance from the frame center to the specified point.
    /// </summary>
    [HotPath]
    public double Distance(Vector3 point) => MathUtil.Sqrt(SquaredDistance(point));

    /// <summary>
    /// Calculates the distance from the frame center to the specified point.
    /// </summary>
    [HotPath]
    public double Distance(double x, double y, double z) => MathUtil.Sqrt(SquaredDistance(x, y, z));

    /// <summary>
    /// Calculates the squared distance from the frame center to the specified point.
    /// </summary>
    [HotPath]
    public double SquaredDistance(Vector3 point) {
        // Gives the same result as the three-argument overload. For example, a center at (1,2,3)
        // and a point at (4,6,3) give 9+16+0 = 25.
        double dx = point.X - center.X;
        double sumX = dx * dx;
        double d = point.Y - center.Y;
        double sum = sumX + d * d;
        d = point.Z - center.Z;
        return sum + d * d;
    }

    /// <summary>
    /// Calculates the squared distance from the frame center to the specified point.
    /// </summary>
    [HotPath]
    public double SquaredDistance(double x, double y, double z) {
        // The parameters are reused as offsets, so no temporaries are allocated on this hot path.
        x -= center.X;
        y -= center.Y;
        z -= center.Z;
        // Return the squared distance so callers can compare it without taking a square root.
        // Distance takes the root.
        return x * x + y * y + z * z;
    }

    /// <summary>
    /// Returns the offset from the specified point to the frame center.
    /// </summary>
    [HotPath]
    public Vector3 ToRelative(Vector3 point) => ToRelative(point.X, point.Y, point.Z);

    /// <summary>
    /// Returns the offset from the specified point to the frame center.
    /// </summary>
    [HotPath]
    public Vector3 ToRelative(double x, double y, double z) =>
        new Vector3(center.X - x, center.Y - y, center.Z - z);

    /// <summary>
    /// Projects the specified vector onto the Y, Z and X axes of the frame.
    /// </summary>
    [HotPath]
    public Vector3 ToWorld(double x, double y, double z) => new Vector3(
        axisY.X * x + axisY.Y * y + axisY.Z * z,
        axisZ.X * x + axisZ.Y * y + axisZ.Z * z,
        axisX.X * x + axisX.Y * y + axisX.Z * z);

    /// <summary>
    /// Copies the center and axes of another frame.
    /// </summary>
    public void CopyFrom(ViewFrame other) {
        // Copies the values of all four fields. A null other throws.
        axisX = other.axisX;
        center = other.center;
        axisY = other.axisY;
        axisZ = other.axisZ;
    }
}
