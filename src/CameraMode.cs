/*
 * Base class for camera modes. It holds the dispatch context, camera rig and ground calculator,
 * and supplies hookable defaults: no offset, no stage, not locked, input ignored and no per-frame
 * change. Attach stores the visitor and Notify clears it. Derived modes use ScreenScale,
 * ScreenEdgeFlags and ComputeRotationDelta for distance and rotation math.
 */
using System;

internal abstract partial class CameraMode : IGeometryNode, IChangeSource, IDispatcher, IHitTest
{
    protected IDispatchVisitor context;
    protected IMathOps camera;
    protected ICalculator ground;

    [Hook]
    public virtual Vector3 Offset
    {
        get
        {
            return Vector3.Invalid;
        }
    }
    [Hook]
    public virtual ChangeKind Stage
    {
        get
        {
            return ChangeKind.None;
        }
    }
    [Hook]
    public virtual bool IsLocked
    {
        get
        {
            return false;
        }
    }
    public virtual IMathOps Rig
    {
        get
        {
            return camera;
        }
        set
        {
            camera = value;
        }
    }
    public virtual ICalculator Ground
    {
        get
        {
            return ground;
        }
        set
        {
            ground = value;
        }
    }

    [Hook]
    public virtual void Reset()
    {
    }
    [Hook]
    public virtual bool Dispatch(ShaderOperand operand)
    {
        return false;
    }
    public virtual void Attach(IDispatchVisitor visitor)
    {
        context = visitor;
    }
    public virtual void Notify()
    {
        context = null;
    }
    [Hook]
    public virtual bool Contains(float elapsed)
    {
        return false;
    }

    protected double ScreenScale
    {
        get
        {
            if (camera == null || ground == null)
            {
                return 0.0;
            }
            // This is the distance at which the ground's bounding radius fills half the default
            // view angle, r / sin(angle/2). For example, radius 10 and 60 degrees give 10 / sin
            // 30° = 20. The result is 0 when camera or ground is missing.
            return ground.Bounds.Radius / MathUtil.Sin((double)CameraViewExtensions.GetDefaultScale(camera) / 2 * 0.017453292519943295);
        }
    }
    protected int ScreenEdgeFlags
    {
        get
        {
            // Ground is read directly here, so it must be set even though ScreenScale tolerates
            // null.
            int edgeFlags = 0;
            Bounds3 bounds = ground.Bounds;
            double threshold = ScreenScale;
            Vector3 rhs = camera.State.Position.Subtract(bounds.Center);
            double length = rhs.Length;
            if (ground.HasBounds)
            {
                // Bit 1 is set once the camera is more than 10% of the way from R + sqrt(threshold
                // − R) to threshold, measured from the bounds centre.
                double val = MathUtil.Sqrt(threshold - bounds.Radius);
                val = (rhs.Length - bounds.Radius - val) / (threshold - bounds.Radius - val);
                val = (val - 0.1) / 0.9;
                if (val > 0.0)
                {
                    edgeFlags |= 1;
                }
                threshold *= 1.1;
            }
            else
            {
                threshold *= 2;
            }
            // Bit 2 marks being at or beyond 1.1 × ScreenScale with bounds, or 2 × ScreenScale
            // without them.
            if (length > threshold || MathUtil.ApproxEquals(length, threshold))
            {
                edgeFlags |= 2;
            }
            return edgeFlags;
        }
    }
    /// <summary>
    /// The result rotates about origin so that the direction toward from turns toward to: it is
    /// translate(origin) · rotation · translate(−origin). It returns Identity when the directions
    /// are parallel or degenerate and no axis exists.
    /// </summary>
    protected static Matrix42 ComputeRotationDelta(Vector3 origin, Vector3 from, Vector3 to)
    {
        var lhs = from.Subtract(origin).Normalize();
        var rhs = to.Subtract(origin).Normalize();
        Vector3 axis = lhs.Cross(rhs).Normalize();
        if (axis.IsInvalid)
        {
            return Matrix42.Identity;
        }
        Matrix42 result = Matrix42.Translation(origin);
        result = result.Multiply(Matrix42.Rotation(axis, -MathUtil.Acos(MathUtil.Clamp(lhs.Dot(rhs), -1.0, 1.0))));
        return result.Multiply(Matrix42.Translation(origin.Negate()));
    }
}
