/*
 * Runs the follow mode's timing and its alignment around a pivot point. Offset exposes the pivot
 * only while dragging, orbiting or a move timer is running, and is Invalid otherwise. StateCode
 * and Stage report which of these is active, with moving taking priority in StateCode. Contains
 * counts moveTimer down to zero and reports a change while it runs. UpdateAlignment puts the
 * camera back onto the ground and turns it about the pivot so the pivot keeps its place in view,
 * then rotates about the radial axis to remove roll relative to the ground's up.
 */
using System;

internal sealed class CameraFollowMode : CameraMode
{
    private Vector3 pivot;
    private bool dragging;
    private bool moving;
    private bool orbiting;
    private Plane dragPlane;
    private int lastVersion;
    private float moveTimer;

    public override Vector3 Offset
    {
        get
        {
            if (!dragging && !orbiting && !(moveTimer > 0f))
            {
                return Vector3.Invalid;
            }
            return pivot;
        }
    }
    /// <summary>
    /// CameraOverlay maps 1, 2 and 3 to drag, orbit and move captions, and 0 to none.
    /// </summary>
    public int StateCode
    {
        get
        {
            if (moveTimer > 0f || moving)
            {
                return 3;
            }
            if (orbiting)
            {
                return 2;
            }
            if (dragging)
            {
                return 1;
            }
            return 0;
        }
    }
    public override ChangeKind Stage
    {
        get
        {
            if (dragging || moveTimer > 0f)
            {
                return ChangeKind.TopDown;
            }
            if (orbiting)
            {
                return ChangeKind.ThirdPerson;
            }
            return ChangeKind.None;
        }
    }
    public override bool IsLocked
    {
        get
        {
            // Dragging locks the camera only while moving is also set.
            return orbiting || (dragging && moving);
        }
    }

    public CameraFollowMode()
    {
        pivot = Vector3.Zero;
        dragPlane = Plane.Default;
    }

    public override void Reset()
    {
        dragging = false;
        orbiting = false;
        pivot = Vector3.Invalid;
        moveTimer = 0f;
    }
    public override bool Contains(float elapsed)
    {
        bool changed = base.Contains(elapsed);
        if (moveTimer > 0f)
        {
            // Floored at 0 so the timer ends exactly at zero and stops reporting changes.
            moveTimer = MathUtil.Max(0f, moveTimer - elapsed);
            changed = true;
        }
        return changed;
    }

    private void UpdateAlignment()
    {
        // The position is projected onto the ground at height 0.
        Vector3 projected = ground.Project(camera.State.Position, 0.0);
        if (!projected.Equals(camera.State.Position))
        {
            // The camera is rotated about the pivot by the angle between the old and new
            // pivot-to-camera directions, so the view direction keeps following that move.
            Vector3 lhs = (projected.Subtract(pivot)).Normalize();
            Vector3 rhs = (camera.State.Position.Subtract(pivot)).Normalize();
            Vector3 axis = (lhs.Cross(rhs)).Normalize();
            camera.State.Position = projected;
            if (!axis.IsInvalid)
            {
                camera.State.ApplyTransform(Matrix42.Rotation(axis, -MathUtil.Acos(MathUtil.Clamp(lhs.Dot(rhs), -1.0, 1.0))), camera.State.Position);
            }
        }
        this.ApplyLimits(orbiting ? 0.0 : 1.0);
        if (ground.TryProject(camera.State.Position, out Vector3 groundUp))
        {
            Vector3 radial = (camera.State.Position.Subtract(pivot)).Normalize();
            Plane plane = Plane.FromNormal(Vector3.Zero, radial);
            Vector3 forward = camera.State.Forward;
            // The correction strength is 1 − (cos² + 0.05) between forward and ground up: 0.95
            // when looking level, and clamped to 0 when looking nearly along the up axis, where
            // roll is ill-defined.
            double roll = MathUtil.Clamp(1.0 - (MathUtil.Square(forward.Dot(groundUp)) + 0.05), 0.0, 1.0);
            if (roll > 0.0)
            {
                roll *= roll;
                // The desired up is the component of ground up that is perpendicular to forward,
                // projected into the plane normal to the radial direction. The current up is
                // projected into the same plane.
                Vector3 side = (plane.ProjectVector(forward.Cross(groundUp).Cross(forward))).Normalize();
                Vector3 rhs2 = (plane.ProjectVector(camera.State.Up)).Normalize();
                Vector3 axis2 = (rhs2.Cross(side)).Normalize();
                if (!axis2.IsInvalid)
                {
                    // The sign of the axis against radial picks the rotation direction. The angle
                    // between the projected ups sets its size.
                    roll *= MathUtil.Sign((double)axis2.Dot(radial));
                    roll *= MathUtil.Acos(MathUtil.Clamp(rhs2.Dot(side), -1.0, 1.0));
                    camera.State.ApplyTransform(Matrix42.Rotation(radial, roll), camera.State.Position);
                }
            }
        }
        // The version is recorded after its own edits so they can be told apart from later
        // external changes.
        lastVersion = camera.State.Version;
    }
}
