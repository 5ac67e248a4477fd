/// <summary>
/// Particle ring buffer with constant heap allocation.
/// </summary>
internal sealed partial class ParticleBuffer : DisposableBase, IAllocator, IHitTest
{
    static readonly VertexAttribute accelerationAttribute;
    static readonly VertexAttribute ageAttribute;
    static readonly VertexAttribute colorAttribute;
    static readonly VertexAttribute geometryIdAttribute;
    static readonly VertexAttribute intensityAttribute;
    static readonly VertexAttribute orientationAttribute;
    static readonly VertexAttribute scaleAttribute;
    static readonly VertexAttribute sizeAttribute;
    static readonly VertexAttribute velocityAngularAttribute;
    static readonly VertexAttribute velocityLinearAttribute;

    /// <summary>
    /// The attribute descriptors are static and shared by every buffer.
    /// </summary>
    static ParticleBuffer()
    {
        accelerationAttribute = new VertexAttribute("Acceleration", 3, Format.Float32, Direction2.Position);
        ageAttribute = new VertexAttribute("Age", 2, Format.Float32, Direction2.Position);
        colorAttribute = new VertexAttribute("Color", 1, Format.Color, Direction2.Position);
        geometryIdAttribute = new VertexAttribute("GeometryId", 1, Format.Color, Direction2.Position);
        intensityAttribute = new VertexAttribute("Intensity", 1, Format.Float32, Direction2.Position);
        orientationAttribute = new VertexAttribute("Orientation", 4, Format.Float32, Direction2.Position);
        scaleAttribute = new VertexAttribute("Scale", 1, Format.Float32, Direction2.Position);
        sizeAttribute = new VertexAttribute("Size", 1, Format.Float32, Direction2.Position);
        velocityAngularAttribute = new VertexAttribute("VelocityAngular", 3, Format.Float32, Direction2.Position);
        velocityLinearAttribute = new VertexAttribute("VelocityLinear", 3, Format.Float32, Direction2.Position);
    }

    /// <summary>
    /// Gets the current number of particles.
    /// </summary>
    public int ParticleCount
    {
        get
        {
            return mesh.VertexCount;
        }
    }

    public Mesh Layout
    {
        get
        {
            return mesh;
        }
    }

    public double Elapsed
    {
        get
        {
            return elapsed;
        }
    }

    public double TakeSegment(out Point segment)
    {
        monitor.Enter();

        try
        {
            // Waits on the monitor in rounds of up to 50 ms so that a buffer which is no longer
            // started is noticed; in that case the segment is empty and the duration is 0.
            while (!segmentReady)
            {
                if (!StateExtensions.IsStarted(this))
                {
                    segment = Point.Empty;
                    return 0;
                }

                monitor.Wait(50);
            }

            // The segment spans sequence numbers from firstSequence to firstSequence +
            // activeCount, and the duration is segmentSteps * stepDuration; for example, 4 steps
            // of 0.25 give 1.0.
            segment = Point.Of(firstSequence, firstSequence + activeCount);
            return segmentSteps * stepDuration;
        }
        finally
        {
            monitor.Exit();
        }
    }

    public void AdvanceStep()
    {
        monitor.Enter();

        try
        {
            // Whole steps elapsed plus one are compared with stepCount. With elapsed 1.0 and
            // stepDuration 0.25 the target is 5, and if stepCount differs it moves by one and
            // waiters are woken. Each call therefore catches up at most one step.
            if ((int)MathUtil.Floor(elapsed / stepDuration) + 1 != stepCount)
            {
                stepCount++;
                monitor.PulseAll();
            }
        }
        finally
        {
            monitor.Exit();
        }
    }

    public bool Contains(float delta)
    {
        monitor.Enter();

        try
        {
            // Advances the clock under the lock and wakes waiters; the method always returns
            // false.
            elapsed += delta;
            monitor.PulseAll();
        }
        finally
        {
            monitor.Exit();
        }

        return false;
    }

    protected override void ReleaseResources()
    {
        if (generator != null)
        {
            generator.Dispose();
            generator = null;
        }

        if (monitor != null)
        {
            monitor.Dispose();
            monitor = null;
        }

        times = null;
        writer = null;
        mesh = null;
        base.ReleaseResources();
    }

    internal void WriteWrapped(int start, int count, bool initialize = false)
    {
        writer.Begin();
        // A range may wrap past the end of the ring and is written in two pieces. With capacity
        // 100, start 95 and count 10, slots 95..99 are written first, then 0..4. Begin and End
        // bracket both pieces.
        int length = MathUtil.Min(capacity, start + count) - start;

        if (length > 0)
        {
            if (initialize)
            {
                writer.Initialize(start, length);
            }
            else
            {
                writer.Update(start, length);
            }

            for (int i = 0; i < length; i++)
            {
                // times holds a pair per slot at 2*slot and 2*slot+1. The even entry is advanced
                // by one step for each slot written.
                times[(start + i) << 1] += stepDuration;
            }
        }

        length = start + count - capacity;

        if (length > 0)
        {
            if (initialize)
            {
                writer.Initialize(0, length);
            }
            else
            {
                writer.Update(0, length);
            }

            for (int i = 0; i < length; i++)
            {
                times[i << 1] += stepDuration;
            }
        }

        writer.End();
    }

    internal void DropExpired()
    {
        // Expiry runs in ring order from the head. A slot is dropped when its even entry minus one
        // step exceeds its odd entry, and the loop stops at the first slot still alive or when
        // none remain.
        while (activeCount > 0 && times[headSlot << 1] - stepDuration > times[(headSlot << 1) | 1])
        {
            times[headSlot << 1] = 0;
            times[(headSlot << 1) | 1] = 0;

            // The head slot is taken from the sequence after it is advanced.
            headSlot = ++firstSequence % capacity;
            activeCount--;
        }
    }
}
