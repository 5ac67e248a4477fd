using System;

/// <summary>
/// A layer placed by a pose sample (an aircraft state, a camera pose): setting the pose moves the
/// revision, and the transform is rebuilt from the position and orientation the subclass fills in.
/// </summary>
internal abstract class PoseLayer<T> : PresentationLayer where T : struct
{
    private T pose;

    private int poseRevision;

    private readonly PositionState position;

    private readonly OrientationState orientation;

    protected PoseLayer()
    {
        position = new PositionState(this);
        orientation = new OrientationState();
    }

    /// <summary>The current pose; setting it marks the transform for recomputation.</summary>
    public T Pose
    {
        get { return pose; }
        set
        {
            pose = value;
            poseRevision++;
        }
    }

    /// <summary>The revision of the inputs of a pose; subclasses add their own.</summary>
    protected virtual int SampleCount
    {
        get { return poseRevision; }
    }

    protected sealed override int ChildCount
    {
        get { return SampleCount; }
    }

    /// <summary>Fills position and orientation from a pose sample; by default as a profile.</summary>
    protected virtual void FillSample(T value, PositionState position, OrientationState orientation)
    {
        FillProfile(value, position, orientation);
    }

    /// <summary>Fills position and orientation from a pose profile; by default the model origin, level.</summary>
    protected virtual void FillProfile(T value, PositionState position, OrientationState orientation)
    {
        position.Position = new Vector3(0.0, 0.0, 0.0);
        position.Altitude = 0.0;
        orientation.Heading = 0.0;
        orientation.Pitch = 0.0;
        orientation.Roll = 0.0;
    }

    /// <summary>
    /// The local frame at the pose's geocentric point, turned by heading, pitch and roll; the
    /// identity while detached.
    /// </summary>
    protected override Affine3d ComputeTransform()
    {
        if (InputSource == null)
            return Affine3d.Identity;
        FillSample(pose, position, orientation);
        IMathModel model = Model;
        Matrix3 rotation = MathModelExtensions.Frame(model, position.ModelPoint);
        rotation = rotation.Multiply(RotationUtil.FromEuler(orientation.ToRadians(), model.Axis == Axis.YUp));
        return new Affine3d(position.Geocentric, rotation);
    }
}
