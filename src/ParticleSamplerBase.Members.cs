internal abstract partial class ParticleSamplerBase
{
    private ParticleBuffer source;

    protected ParticleSamplerBase() : this(0)
    {
    }

    /// <summary>A sampler that blends at most <paramref name="capacity"/> particles per step.</summary>
    protected ParticleSamplerBase(int capacity)
    {
        this.capacity = capacity;
        states = new Point[2];
        times = new double[2];
        currentIndex = 1;
        previousIndex = 0;
    }

    /// <summary>Copies the particles of the buffer's current segment into the slot currentIndex.</summary>
    protected abstract void LoadSamples(ParticleBuffer buffer);
}
