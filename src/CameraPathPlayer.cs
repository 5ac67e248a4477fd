/// <summary>
/// Records and plays back a camera path as four parallel smooth curves (position, forward, up and
/// zoom) at keysPerSecond keys per second. Contains drives it each update. While recording, it
/// appends a key from the camera state every 1/keysPerSecond seconds; while playing, it advances
/// time by playbackSpeed and writes the sampled pose back into that state. Encode and Decode store
/// the rate, time, speed and every key, with the key count taken from the position curve, so the
/// four curves must stay the same length. StopPlayback ends either activity and drops the camera
/// reference.
/// </summary>
internal sealed class CameraPathPlayer : SerializableBase, IHitTest
{
    private CameraState2 camera;
    private readonly IVectorLike forwardCurve;
    private int keysPerSecond;
    private bool playing;
    private bool recording;
    private bool looping;
    private readonly IVectorLike positionCurve;
    private double playbackSpeed;
    private double time;
    private double nextKeyCountdown;
    private readonly IVectorLike upCurve;
    private readonly IVectorLike zoomCurve;
    public double Duration
    {
        get
        {
            // Duration is (keys − 1) / rate: five keys at 2 per second give 2 seconds. An empty
            // curve gives −0.5, which is floored to 0.
            return MathUtil.Max(0f, (float)(positionCurve.Dimension - 1) / (float)keysPerSecond);
        }
    }
    public CameraPathPlayer()
        : base(CameraPathPlayer.Format)
    {
        keysPerSecond = 2;
        playbackSpeed = 1.0;
        positionCurve = CurveBase.Create(Kind.Smooth);
        forwardCurve = CurveBase.Create(Kind.Smooth);
        upCurve = CurveBase.Create(Kind.Smooth);
        zoomCurve = CurveBase.Create(Kind.Smooth);
    }
    public void ResetKeys()
    {
        StopPlayback();
        positionCurve.Reset();
        forwardCurve.Reset();
        upCurve.Reset();
        zoomCurve.Reset();
    }
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        // Decoding replaces all existing keys and stops playback or recording.
        ResetKeys();
        keysPerSecond = stream.ReadInt32();
        time = stream.ReadDouble();
        playbackSpeed = stream.ReadDouble();
        // Each key is ten doubles: position, forward and up as X, Y, Z each, then zoom, matching
        // Encode's layout.
        int keyCount = stream.ReadInt32();
        for (int i = 0; i < keyCount; i++)
        {
            double x = stream.ReadDouble();
            double y = stream.ReadDouble();
            double z = stream.ReadDouble();
            positionCurve.AddKey(x, y, z);
            x = stream.ReadDouble();
            y = stream.ReadDouble();
            z = stream.ReadDouble();
            forwardCurve.AddKey(x, y, z);
            x = stream.ReadDouble();
            y = stream.ReadDouble();
            z = stream.ReadDouble();
            upCurve.AddKey(x, y, z);
            zoomCurve.AddKey(stream.ReadDouble());
        }
        return this;
    }
    public void Sample(double at, CameraState2 state)
    {
        // Seconds become a key index: at 2 keys per second, 1.25 s samples at 2.5, halfway between
        // keys 2 and 3.
        at *= keysPerSecond;
        Vector3 position = positionCurve.SampleBasis(at);
        if (position.IsInvalid)
        {
            // An invalid sample leaves the state untouched.
            return;
        }
        // Forward is stored as a direction, so the look target is rebuilt relative to the sampled
        // position.
        Vector3 target = position.Add(forwardCurve.SampleBasis(at));
        state.Position = position;
        state.SetOrientation(target, upCurve.SampleBasis(at));
        state.Zoom = zoomCurve.Evaluate(at);
    }
    public override void Encode(int version, BinaryStream2 stream)
    {
        stream.WriteInt32(keysPerSecond);
        stream.WriteDouble(time);
        stream.WriteDouble(playbackSpeed);
        stream.WriteInt32(positionCurve.Dimension);
        for (int i = 0; i < positionCurve.Dimension; i++)
        {
            DoubleVector4 key = positionCurve.GetKeyTangents(i, false);
            stream.WriteDouble(key.X);
            stream.WriteDouble(key.Y);
            stream.WriteDouble(key.Z);
            key = forwardCurve.GetKeyTangents(i, false);
            stream.WriteDouble(key.X);
            stream.WriteDouble(key.Y);
            stream.WriteDouble(key.Z);
            key = upCurve.GetKeyTangents(i, false);
            stream.WriteDouble(key.X);
            stream.WriteDouble(key.Y);
            stream.WriteDouble(key.Z);
            // Only X of the zoom key is written, since zoom keys carry a single value.
            stream.WriteDouble(zoomCurve.GetKeyTangents(i, false).X);
        }
    }
    public void StopPlayback()
    {
        if (recording)
        {
            // Ending a recording sets time to the recorded length.
            recording = false;
            time = this.Duration;
        }
        playing = false;
        camera = null;
    }
    public bool Contains(float elapsed)
    {
        CameraState2 state = camera;
        if (recording)
        {
            time += elapsed;
            nextKeyCountdown -= elapsed;
            // The countdown starts at 0, so the first update records a key. Adding the interval
            // keeps the overshoot: at rate 2 and elapsed 0.3, −0.3 becomes 0.2.
            if (nextKeyCountdown > 0f)
            {
                return false;
            }
            nextKeyCountdown += 1f / keysPerSecond;
            TransformExtensions.Apply(positionCurve, state.Position);
            TransformExtensions.Apply(forwardCurve, state.Forward);
            TransformExtensions.Apply(upCurve, state.Up);
            zoomCurve.AddKey(state.Zoom);
            return true;
        }
        else
        {
            if (playing)
            {
                time += playbackSpeed * elapsed;
                double duration = this.Duration;
                if (time > duration)
                {
                    if (looping)
                    {
                        time = 0.0;
                    }
                    else
                    {
                        // StopPlayback clears the camera field, but the local state still receives
                        // the final sample at duration.
                        StopPlayback();
                        time = duration;
                    }
                }
                this.Sample(time, state);
                return true;
            }
            return false;
        }
    }
    public static readonly ReadContext Format = new ComponentFormatOf<CameraPathPlayer>("CameraPath", 12);
}
