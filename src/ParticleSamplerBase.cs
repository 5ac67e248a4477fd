using System;

internal abstract partial class ParticleSamplerBase : IHashKey, IAllocator, IComparableKey, IEquatable<IComparableKey>
{
	/// <summary>
	/// The two snapshot slots; current and previous alternate between 0 and 1.
	/// </summary>
	protected int currentIndex;

	protected int previousIndex;

	protected Point[] states;

	protected double[] times;

	private readonly int capacity;

	private Vector3 anchor;

	private int sampleCount;

	private int sampleOffset;

	private double sampleTime;

	public int Capacity => capacity;

	public Vector3 Anchor
	{
		get
		{
			return anchor;
		}
		set
		{
			anchor = value;
		}
	}

	public abstract bool IsSupportedSource(object source);

	public bool Equals(IComparableKey other)
	{
		return (object)other == this;
	}

	public abstract IGridCell Create(RenderContext context);

	public int Sample(int group, object target)
	{
		if (!IsSupportedSource(target))
		{
			return 0;
		}
		if (sampleCount == 0)
		{
			return 0;
		}
		// Fraction of the way from the previous step time to the current one, clamped to 0..1.
		// Times 1.0 and 1.5 with sample time 1.2 give t = 0.4.
		float t = (float)MathUtil.Clamp((sampleTime - times[previousIndex]) / (times[currentIndex] - times[previousIndex]), 0.0, 1.0);
		return EvaluateSource(t, sampleOffset, sampleCount, group, target);
	}

	protected abstract int EvaluateSource(float t, int offset, int count, int group, object target);

	public void Advance(ParticleBuffer buffer, double time = -1d)
	{
		// A negative time means the buffer's elapsed time is used.
		sampleTime = ((time < 0.0) ? buffer.Elapsed : time);
		Point segment;
		// A new buffer starts with an empty previous state, so nothing is blended until a second
		// step arrives.
		if ((object)source != buffer)
		{
			source = buffer;
			times[previousIndex] = 0.0;
			states[previousIndex] = Point.Empty;
			times[currentIndex] = buffer.TakeSegment(out segment);
			states[currentIndex] = segment;
		}
		else
		{
			if (sampleTime <= times[currentIndex])
			{
				return;
			}
			double stepTime = buffer.TakeSegment(out segment);
			// If the buffer has no newer step, only the buffer is advanced and the snapshots stay
			// as they are.
			if (!(stepTime > times[currentIndex]))
			{
				buffer.AdvanceStep();
				return;
			}
			previousIndex = currentIndex;
			currentIndex = (currentIndex + 1) % 2;
			states[currentIndex] = segment;
			times[currentIndex] = stepTime;
		}
		// Only particles present in both segments are blended. A previous start of 10 and an
		// overlap start of 14 give an offset of 4.
		Point overlap = states[currentIndex].Intersect(states[previousIndex]);
		if (overlap.IsEmpty)
		{
			sampleOffset = 0;
			sampleCount = 0;
		}
		else
		{
			sampleOffset = overlap.Start - states[previousIndex].Start;
			// Caps the count so that offset + count never exceeds capacity.
			sampleCount = MathUtil.Min(capacity - sampleOffset, overlap.Count);
		}
		LoadSamples(source);
		buffer.AdvanceStep();
	}
}
