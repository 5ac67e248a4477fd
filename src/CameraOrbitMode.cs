/*
 * Free-fly camera mode driven by held keys and queued yaw, pitch and zoom steps. Each Contains
 * reads key state from the context and consumes the queued values. It integrates a decaying
 * velocity that moves the camera at a speed scaled by its distance to the ground, then applies the
 * rotation and eases zoom toward targetZoom within 1 to 50. ApplyLimits runs only when something
 * changed. IsOrbiting reports whether the last update rolled, and the controller uses that to
 * delay leveling.
 */
using System;

internal sealed class CameraOrbitMode : CameraMode
{
    private bool invertControls;
    private Vector3 velocity;
    private double groundDistance;
    private double pendingPitch;
    private bool orbiting;
    private double rotationSpeed;
    private double boostFactor;
    private Vector3 axisScale;
    private double friction;
    private double pendingYaw;
    private int pendingZoomSteps;
    private double targetZoom;

    public bool InvertControls
    {
        get
        {
            return invertControls;
        }
    }
    public bool IsOrbiting
    {
        get
        {
            return orbiting;
        }
    }
    /// <summary>
    /// Always locked, so the controller reports locked throughout free mode.
    /// </summary>
    public override bool IsLocked
    {
        get
        {
            return true;
        }
    }
    public Vector3 AxisScale
    {
        get
        {
            return axisScale;
        }
        set
        {
            // X and Y at or below 0 become 1 because they scale and divide the speed. Only a
            // negative Z is replaced, and a Z of 0 makes the speed independent of distance.
            axisScale = new Vector3((value.X <= 0.0) ? 1.0 : value.X, (value.Y <= 0.0) ? 1.0 : value.Y, (value.Z < 0.0) ? 1.0 : value.Z);
        }
    }

    public CameraOrbitMode()
    {
        velocity = Vector3.Zero;
        boostFactor = 3.0;
        friction = 0.5;
        axisScale = new Vector3(1.0, 1.0, 0.8);
        // The sign matters: yaw and roll use the absolute value, but pitch uses the signed value.
        rotationSpeed = -0.1;
        targetZoom = 1.0;
    }

    public override void Reset()
    {
        velocity = Vector3.Zero;
        pendingPitch = 0.0;
        pendingYaw = 0.0;
        pendingZoomSteps = 0;
        targetZoom = 1.0;
    }
    public override bool Contains(float elapsed)
    {
        // Without camera and ground nothing moves, and the queued input stays queued.
        if (camera == null || ground == null)
        {
            return false;
        }
        double turnRate = MathUtil.Abs(rotationSpeed);
        bool changed = false;
        int moveX;
        int moveY;
        int moveZ;
        bool boost;
        bool slow;
        double roll;
        if (context != null)
        {
            // invertControls swaps which keys drive strafe, roll and forward motion.
            moveX = (context.MatchesRegister(KeyCode.D) ? 1 : 0) + (context.MatchesRegister(invertControls ? KeyCode.A : KeyCode.S) ? -1 : 0);
            moveY = (context.MatchesRegister(KeyCode.E) ? 1 : 0) + (context.MatchesRegister(KeyCode.F) ? -1 : 0);
            moveZ = (context.MatchesRegister(invertControls ? KeyCode.I : KeyCode.W) ? 1 : 0) + (context.MatchesRegister(KeyCode.B) ? -1 : 0);
            boost = context.MatchesRegister(KeyCode.C);
            slow = PressedStateExtensions.HasPressedFlag(context, CodeFlags.Down);
            roll = (context.MatchesRegister(invertControls ? KeyCode.S : KeyCode.A) ? 1 : 0) + (context.MatchesRegister(KeyCode.T) ? -1 : 0);
            // The roll rate is 1200 × turnRate degrees per second. With turnRate 0.1 and elapsed
            // 0.016 that is 1.92 degrees, about 0.0335 rad.
            roll *= elapsed * 1200f * turnRate * 0.017453292519943295;
        }
        else
        {
            moveZ = 0;
            moveY = 0;
            moveX = 0;
            slow = (boost = false);
            roll = 0.0;
        }
        // Queued yaw, pitch and zoom are consumed and zeroed so each is applied once.
        double yaw = this.pendingYaw * turnRate * 0.017453292519943295;
        this.pendingYaw = 0.0;
        double pitch = this.pendingPitch * rotationSpeed * 0.017453292519943295;
        this.pendingPitch = 0.0;
        double zoomSteps = this.pendingZoomSteps;
        this.pendingZoomSteps = 0;
        // A friction outside (0,1) stops the camera dead each update. Otherwise velocity decays by
        // (1 − friction)^(elapsed × 100); with 0.5 and 0.016 that is 0.5^1.6 ≈ 0.33.
        if (friction <= 0.0 || friction >= 1.0)
        {
            this.velocity = Vector3.Zero;
        }
        else
        {
            velocity = velocity.Multiply(MathUtil.Pow(1.0 - friction, elapsed * 100f));
        }
        // Held keys add 1 per update along their axis, so velocity builds up while a key is held
        // and decays after release.
        velocity = velocity.Add(new Vector3(moveX, moveY, moveZ));
        // Near-zero velocity snaps to zero so drift ends and no change is reported.
        if (Converter.ToVector32(velocity).ApproxEquals(Vector32.Zero))
        {
            velocity = Vector3.Zero;
        }
        else
        {
            groundDistance = ground.MeasureDistance(camera.State.Position);
            // Speed grows with height: with the defaults (1, 1, 0.8) and a ground distance of 100,
            // speed is 100^0.8 ≈ 39.8 units per second.
            double speed = MathUtil.Pow(groundDistance / axisScale.Y, axisScale.Z) * axisScale.X;
            if (boost)
            {
                speed *= boostFactor;
            }
            if (slow)
            {
                speed /= boostFactor;
            }
            double inputLength = velocity.Length;
            // The speed is divided by the velocity's length above 1, so the step's length is
            // capped at speed × elapsed. Diagonal or accumulated input does not go faster.
            if (inputLength > 1.0)
            {
                speed /= inputLength;
            }
            Vector3 step = velocity.Multiply(speed * elapsed);
            // Velocity Z maps to forward, X to right and Y to up.
            camera.State.Translate(step.Z, step.X, step.Y);
            camera.State.Position = ground.Project(camera.State.Position, 0.0);
            changed = true;
        }
        if (yaw != 0.0 || pitch != 0.0 || roll != 0.0)
        {
            camera.State.Rotate(yaw, pitch, roll);
            // Only roll counts as orbiting. Yaw and pitch alone still report a change but clear
            // the flag.
            orbiting = (roll != 0.0);
            changed = true;
        }
        else
        {
            orbiting = false;
        }
        if (zoomSteps != 0.0)
        {
            // Each step scales by 0.95 within 1 to 50: three steps from 1 give 0.857, which clamps
            // to 1, and minus three give about 1.166.
            targetZoom = MathUtil.Clamp(targetZoom * MathUtil.Pow(0.95, zoomSteps), 1.0, 50.0);
        }
        if (camera.State.Zoom != targetZoom)
        {
            double blend = MathUtil.Clamp(MathUtil.Pow(0.001, elapsed), 0.0, 1.0);
            double zoom = MathUtil.Max(1.0, camera.State.Zoom * blend + targetZoom * (1.0 - blend));
            // Zoom snaps to the target within 0.001 so the easing ends exactly.
            if (MathUtil.Abs(zoom - targetZoom) < 0.001)
            {
                zoom = targetZoom;
            }
            camera.State.Zoom = zoom;
            changed = true;
        }
        if (changed)
        {
            this.ApplyLimits(2.0);
        }
        return changed;
    }
}
