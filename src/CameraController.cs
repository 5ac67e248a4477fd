/*
 * Wraps a follow mode and an orbit (free-camera) mode and decides which one receives input and
 * per-frame updates. While transitioning is false the follow mode handles input and updates, but
 * only once pendingFlags has dropped back to zero; while it is true the orbit mode sees input
 * first, and Escape or a slot operand in the Wheel phase ends it. BeginTransition and
 * EndTransition both set pendingFlags to 3, so every switch starts two settling steps in Contains:
 * bit 1 eases the camera's up vector toward the ground's up direction, and bit 2 eases zoom back
 * to 1 outside free mode. Rig, Ground, Attach and Notify are forwarded to both child modes, so all
 * three share one camera, ground and context.
 */
using System;

internal sealed class CameraController : CameraMode
{
    private readonly CameraFollowMode follow;
    /// <summary>
    /// Bit 1 requests up-vector leveling and bit 2 a zoom reset; Contains clears each bit once its
    /// step has settled.
    /// </summary>
    private int pendingFlags;
    private readonly CameraOrbitMode orbit;
    private bool transitioning;
    /// <summary>
    /// Millisecond timestamp of the last update in free mode during which the orbit mode was
    /// rolling; leveling waits on it.
    /// </summary>
    private int lastOrbitTime;
    /// <summary>
    /// Counts down by elapsed in each Contains and is reset to 0 by BeginTransition, so free mode
    /// ends after about 3 seconds without orbit movement.
    /// </summary>
    private float idleTime;

    public override Vector3 Offset
    {
        get
        {
            return follow.Offset;
        }
    }
    public CameraFollowMode Follow
    {
        get
        {
            return follow;
        }
    }
    public CameraOrbitMode Damping
    {
        get
        {
            return orbit;
        }
    }
    /// <summary>
    /// The setter goes through BeginTransition or EndTransition so the settling flags are re-armed
    /// on either switch.
    /// </summary>
    public bool IsTransitioning
    {
        get
        {
            return transitioning;
        }
        set
        {
            if (value)
            {
                this.BeginTransition();
                return;
            }
            this.EndTransition();
        }
    }
    public IDispatchVisitor Context
    {
        get
        {
            return context;
        }
    }
    public override ChangeKind Stage
    {
        get
        {
            // Transition is reported only outside free mode while settling is still pending;
            // otherwise the follow mode's stage passes through.
            if (transitioning || pendingFlags == 0)
            {
                return follow.Stage;
            }
            return ChangeKind.Transition;
        }
    }
    public override bool IsLocked
    {
        get
        {
            return transitioning || follow.IsLocked;
        }
    }
    public override IMathOps Rig
    {
        get
        {
            return base.Rig;
        }
        set
        {
            base.Rig = value;
            follow.Rig = value;
            orbit.Rig = value;
        }
    }
    public override ICalculator Ground
    {
        get
        {
            return base.Ground;
        }
        set
        {
            base.Ground = value;
            follow.Ground = value;
            orbit.Ground = value;
        }
    }

    /// <summary>
    /// The children are created before Rig and Ground are assigned, because the overridden setters
    /// forward to them.
    /// </summary>
    public CameraController(IMathOps rig = null, ICalculator groundCalculator = null)
    {
        follow = new CameraFollowMode();
        orbit = new CameraOrbitMode();
        Rig = rig;
        Ground = groundCalculator;
    }

    public override void Reset()
    {
        follow.Reset();
        orbit.Reset();
    }

    public override bool Dispatch(ShaderOperand operand)
    {
        // In free mode the orbit mode gets the operand first, and the exit check runs only if it
        // declines.
        if (transitioning)
        {
            if (orbit.Dispatch(operand))
            {
                return true;
            }
            if (operand.Phase == ProcessingStage.Wheel && (operand.IsSlotOperand || operand.IsRegisterOperand && operand.Register == KeyCode.Escape))
            {
                this.EndTransition();
                return true;
            }
        }
        else
        {
            // A middle-button release with no modifiers enters free mode.
            if (operand.IsSlot(SearchDirection.MiddleMouseButton, CodeFlags.Up) && operand.Modifiers == 0)
            {
                this.BeginTransition();
                return true;
            }
            // Follow input stays blocked until both settling bits have cleared.
            if (pendingFlags == 0)
            {
                return follow.Dispatch(operand);
            }
        }
        return false;
    }

    public override void Attach(IDispatchVisitor visitor)
    {
        base.Attach(visitor);
        follow.Attach(visitor);
        orbit.Attach(visitor);
    }

    public override void Notify()
    {
        // Children are detached before the base clears its own context.
        follow.Notify();
        orbit.Notify();
        base.Notify();
    }

    public override bool Contains(float elapsed)
    {
        bool changed = false;
        // Leveling runs throughout free mode and afterwards until bit 1 clears.
        if (transitioning || (pendingFlags & 1) != 0)
        {
            int now = PlatformInfo.ElapsedMilliseconds;
            if (transitioning && orbit.IsOrbiting)
            {
                lastOrbitTime = now;
            }
            if (ground.TryProject(camera.State.Position, out Vector3 groundUp))
            {
                Vector3 up = camera.State.Up;
                double levelWeight;
                if (transitioning)
                {
                    // The leveling weight is 0 until one second after the last roll and ramps up
                    // until three seconds after it, so the user's roll is not fought right away.
                    levelWeight = MathUtil.SmoothStep(MathUtil.Clamp((double)(now - lastOrbitTime - 1000) / 2000.0, 0.0, 1.0));
                    // The weight is scaled by how closely the ground's up lines up with the
                    // camera's up or right vector, which is 1 when parallel and 0 when
                    // perpendicular.
                    levelWeight *= MathUtil.Max(AlignmentWeight(groundUp, up), AlignmentWeight(groundUp, camera.State.Right));
                }
                else
                {
                    // Outside free mode a fixed share of 0.4 is used per step.
                    levelWeight = 0.4;
                }
                // Frame-rate scaling: at elapsed 0.016 the factor 0.4^0.016 is about 0.985, so the
                // weight outside free mode becomes about 0.394.
                levelWeight *= MathUtil.Clamp(MathUtil.Pow(0.4, elapsed), 0.0, 1.0);
                camera.State.SetOrientation(camera.State.Target, up.Multiply(1.0 - levelWeight).Add(groundUp.Multiply(levelWeight)));
                // Bit 1 clears only once a step no longer changes the up vector. If ground
                // projection fails, the bit stays set.
                if (MathUtil.Abs(up.Dot(camera.State.Up)) > 0.99999)
                {
                    pendingFlags &= ~1;
                }
            }
            changed = true;
        }
        if (!transitioning && (pendingFlags & 2) != 0)
        {
            // Zoom eases toward 1: with zoom 2 and elapsed 0.1, blend is 0.001^0.1 ≈ 0.501, giving
            // ≈ 1.501. Below 1.001 it snaps to 1 and bit 2 clears.
            double blend = MathUtil.Clamp(MathUtil.Pow(0.001, elapsed), 0.0, 1.0);
            double zoom = camera.State.Zoom * blend + (1.0 - blend);
            if (zoom < 1.001)
            {
                zoom = 1.0;
                pendingFlags &= ~2;
                changed = true;
            }
            camera.State.Zoom = zoom;
        }
        // While anything is still settling, a change is reported so updates keep coming.
        if (pendingFlags != 0)
        {
            changed = true;
        }
        // Orbit movement enters free mode or keeps it alive by resetting idleTime. The follow mode
        // is reset only on entry.
        if (orbit.Contains(elapsed))
        {
            if (!transitioning)
            {
                follow.Reset();
            }
            this.BeginTransition();
            return true;
        }
        if (!transitioning && pendingFlags == 0)
        {
            changed |= follow.Contains(elapsed);
        }
        idleTime -= elapsed;
        if (transitioning && idleTime < -3f)
        {
            this.EndTransition();
            changed = true;
        }
        return changed;
    }

    [HotPath]
    private static double AlignmentWeight(Vector3 lhs, Vector3 rhs)
    {
        // The absolute dot product folds the angle into 0 to 90 degrees (radians × 180/π), so the
        // weight depends only on alignment and not on direction.
        double angle = MathUtil.Acos(MathUtil.Clamp(MathUtil.Abs(lhs.Dot(rhs)), -1.0, 1.0)) * 57.29577951308232;
        return 1.0 - MathUtil.SmoothStep(angle / 90.0);
    }
    private void BeginTransition()
    {
        idleTime = 0f;
        transitioning = true;
        pendingFlags = 3;
    }
    private void EndTransition()
    {
        orbit.Reset();
        transitioning = false;
        pendingFlags = 3;
    }
}
