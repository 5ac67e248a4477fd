/*
 * Holds a camera pose (position and a forward/right/up basis), lens values (distance or
 * fieldOfView, and zoom) and handedness. It increments version on each change made through its
 * members, so callers can detect edits by comparing Version. SetOrientation, Rotate and
 * ApplyTransform rebuild the basis; Translate and Position move the camera; Zoom is kept at 1 or
 * above. Cross swaps its operands for left-handed cameras so the basis follows the chosen
 * handedness. The state also converts to projection and view matrices, to CameraSettings and
 * ViewFrame, and to and from serialized state.
 */
using System;

internal sealed partial class CameraState2 : StateBase, IEquatable<CameraState2>, ConfigBase, ICameraState
{
    private Vector3 forward;
    private double distance;
    private double fieldOfView;
    private Axis handedness;
    private Vector3 position;
    private Vector3 right;
    private Vector3 up;
    private int version;
    private double zoom;

    public Vector3 Forward
    {
        get
        {
            return forward;
        }
    }
    public Vector3 Right
    {
        get
        {
            return right;
        }
    }
    public Vector3 Up
    {
        get
        {
            return up;
        }
    }
    public double Distance
    {
        get
        {
            return distance;
        }
    }
    public double FieldOfView
    {
        get
        {
            return fieldOfView;
        }
    }
    public Vector3 Position
    {
        get
        {
            return position;
        }
        set
        {
            // Assigning an equal position does not bump the version.
            if (position.Equals(value))
            {
                return;
            }
            position = value;
            version++;
        }
    }
    public Vector3 Target
    {
        get
        {
            // Because forward is normalized, Target lies one unit ahead of the camera.
            return position.Add(Forward);
        }
    }
    public int Version
    {
        get
        {
            return version;
        }
    }
    public double Zoom
    {
        get
        {
            return zoom;
        }
        set
        {
            // The value is clamped before the comparison: setting 0.5 when zoom is already 1 is a
            // no-op.
            value = MathUtil.Max(1d, value);
            if (zoom == value)
            {
                return;
            }
            zoom = value;
            version++;
        }
    }

    public bool Equals(CameraState2 other)
    {
        if (other == null)
        {
            return false;
        }
        if (System.Object.ReferenceEquals(other, this))
        {
            return true;
        }
        // Handedness must match exactly. Vectors and lens values are compared approximately.
        if (handedness != other.handedness)
        {
            return false;
        }
        if (!position.ApproxEquals(other.position))
        {
            return false;
        }
        if (!up.ApproxEquals(other.up))
        {
            return false;
        }
        if (!right.ApproxEquals(other.right))
        {
            return false;
        }
        if (!MathUtil.ApproxEquals(distance, other.distance))
        {
            return false;
        }
        if (!MathUtil.ApproxEquals(fieldOfView, other.fieldOfView))
        {
            return false;
        }
        if (!MathUtil.ApproxEquals(zoom, other.zoom))
        {
            return false;
        }
        return true;
    }

    public void LoadState(ArrayReader reader)
    {
        // The current values are passed as fallbacks for each child read.
        Position = ((Codec<Vector3>)Vector3.Codec).Decode(reader.Child("position"), Position);
        var direction = ((Codec<Vector3>)Vector3.Codec).Decode(reader.Child("forward"), forward);
        var upVector = ((Codec<Vector3>)Vector3.Codec).Decode(reader.Child("up"), up);
        // The orientation is rebuilt from position plus direction, so loaded vectors are
        // renormalized and made orthogonal under the current handedness.
        this.SetOrientation(Position.Add(direction), upVector);
        Zoom = reader.Child("zoom").AsDouble(Zoom);
    }
    public void SaveState(ArrayBuilder builder)
    {
        builder.Add("position", (ArrayReader)Vector3.Codec.Serialize(position), (string)null).Add("forward", (ArrayReader)Vector3.Codec.Serialize(forward), (string)null).Add("up", (ArrayReader)Vector3.Codec.Serialize(up), (string)null).Add("zoom", zoom, (string)null);
    }

    public bool SetOrientation(Vector3 target, Vector3 upHint)
    {
        // The method returns false and leaves the basis unchanged when target equals position or
        // upHint is parallel to the new forward.
        var newForward = target.Subtract(position).Normalize();
        if (newForward.IsInvalid)
        {
            return false;
        }
        var newRight = Cross(newForward, upHint).Normalize();
        if (newRight.IsInvalid)
        {
            return false;
        }
        var newUp = Cross(newRight, newForward).Normalize();
        // The version is bumped only when the basis actually changed beyond tolerance.
        if (!forward.ApproxEquals(newForward) || !right.ApproxEquals(newRight) || !up.ApproxEquals(newUp))
        {
            forward = newForward;
            right = newRight;
            up = newUp;
            version++;
        }
        return true;
    }

    [HotPath]
    public Matrix42 CreateProjection(int width, int height, bool reversedDepth, double near = 0.001, double far = 20000000.0)
    {
        double fov = fieldOfView;
        // A fieldOfView of 0 means the lens is defined by distance. The field of view is then
        // derived from distance, aspect and zoom.
        if (fov == 0.0)
        {
            fov = CameraSettings.ScaleFov(distance, ((double)height / width / zoom), false);
        }
        else if (zoom != 1.0)
        {
            fov = CameraSettings.ScaleFov(fov, 1.0 / zoom, false);
        }
        // The field of view is converted from degrees to radians. Left-handed cameras request a
        // left-handed matrix.
        return Matrix42.Perspective(fov * 0.017453292519943295, (double)width / height, near, far, reversedDepth, handedness == Axis.Left);
    }
    [HotPath]
    public Matrix42 CreateViewMatrix()
    {
        return Matrix42.LookAt(position, position.Add(forward), up, handedness == Axis.Left);
    }
    [HotPath]
    public Matrix42 CreateOriginViewMatrix()
    {
        // This view matrix has orientation only, with the camera placed at the origin.
        return Matrix42.LookAt(Vector3.Zero, forward, up, handedness == Axis.Left);
    }

    /// <summary>
    /// The camera moves along its current basis axes, and at most one version bump occurs per call.
    /// </summary>
    public void Translate(double alongForward, double alongRight = 0, double alongUp = 0)
    {
        bool moved = false;
        if (alongForward != 0.0)
        {
            position = position.Add(forward.Multiply(alongForward));
            moved = true;
        }
        if (alongRight != 0.0)
        {
            position = position.Add(right.Multiply(alongRight));
            moved = true;
        }
        if (alongUp != 0.0)
        {
            position = position.Add(up.Multiply(alongUp));
            moved = true;
        }
        if (moved)
        {
            version++;
        }
    }

    public void Rotate(double yaw, double pitch, double roll)
    {
        // Left-handed cameras negate all three angles so the rotation sense matches right-handed
        // ones.
        if (handedness == Axis.Left)
        {
            yaw = -yaw;
            pitch = -pitch;
            roll = -roll;
        }
        var rotation = Matrix3.Identity;
        if (yaw != 0.0)
        {
            // Yaw about up, then pitch about right, then roll about forward are composed in that
            // order. All axes are taken from the basis before this call.
            rotation = Matrix3.Rotation(up, yaw);
        }
        if (pitch != 0.0)
        {
            rotation = rotation.Multiply(Matrix3.Rotation(right, pitch));
        }
        if (roll != 0.0)
        {
            rotation = rotation.Multiply(Matrix3.Rotation(forward, roll));
        }
        // When all three angles are zero the matrix is identity and neither the basis nor the
        // version changes.
        if (rotation.Equals(Matrix3.Identity))
        {
            return;
        }
        forward = rotation.Transform(forward).Normalize();
        up = rotation.Transform(up).Normalize();
        // Right is recomputed from the rotated forward and up to keep the basis orthogonal.
        right = Cross(forward, up).Normalize();
        version++;
    }

    public void ApplyTransform(Matrix42 transform, Vector3 origin = default(Vector3))
    {
        if (transform.Equals(Matrix42.Identity))
        {
            return;
        }
        // The transform is applied relative to origin. Basis vectors are transformed as points one
        // unit from the camera and differenced, so the translation cancels and only their
        // directions change.
        Vector3 relative = position.Subtract(origin);
        position = transform.TransformPoint(relative, 1.0);
        this.forward = transform.TransformPoint(relative.Add(forward), 1.0).Subtract(position).Normalize();
        this.right = transform.TransformPoint(relative.Add(right), 1.0).Subtract(position).Normalize();
        this.up = transform.TransformPoint(relative.Add(up), 1.0).Subtract(position).Normalize();
        position = position.Add(origin);
        version++;
    }

    public void WriteToCamera(CameraSettings settings)
    {
        double baseFov;
        // A distance of 0 selects the own projection based on fieldOfView; otherwise the shared
        // projection uses distance. The effective value is base / zoom, so 60 at zoom 2 gives 30.
        if (distance == 0.0)
        {
            settings.Projection = Choice.ownProjection;
            baseFov = fieldOfView;
        }
        else
        {
            settings.Projection = Choice.sharedProjection;
            baseFov = distance;
        }
        settings.BaseFov = baseFov;
        settings.EffectiveFov = baseFov / zoom;
    }

    public void WriteToBasis(ViewFrame frame)
    {
        frame.Center = position;
        // Forward maps to the frame's X axis, right to Y and up to Z.
        frame.AxisX = forward;
        frame.AxisZ = up;
        frame.AxisY = right;
    }

    private Vector3 Cross(Vector3 lhs, Vector3 rhs)
    {
        if (handedness != Axis.Left)
        {
            return lhs.Cross(rhs);
        }
        return rhs.Cross(lhs);
    }
}
