/// <summary>
/// Damps velocity and angular velocity by multiplying each component by per-step factors recomputed
/// whenever the step changes.
/// </summary>
internal sealed class GainEffect : ChannelEffectBase
{
	private readonly Point2 damping;

	private Vector2f factors;

	/// <summary>Damping X is kept of the velocity and Y of the angular velocity per unit of time.</summary>
	public GainEffect(Point2 damping)
	{
		this.damping = damping;
	}

	public override void SetTimeStep(float step)
	{
		base.SetTimeStep(step);
		factors = new Vector2f(ScaleValue(damping.X, step), ScaleValue(damping.Y, step));
	}

	public override void ProcessRange(int start, int count)
	{
		// Turns particle indices into component offsets; count becomes the exclusive end offset.
		start *= 3;
		count *= 3;
		count += start;
		if (positionsA != null)
		{
			Scale(positionsA, start, count, factors.Y);
		}
		if (forces != null)
		{
			Scale(forces, start, count, factors.X);
		}
	}

	private static void Scale([ArrayParam] float[] values, int start, int end, float factor)
	{
		while (start < end)
		{
			values[start++] *= factor;
		}
	}

	[HotPath]
	internal static float ScaleValue(double value, float step)
	{
		// Computes value raised to step, so 0.5 per unit of time becomes 0.25 for a step of 2.
		return (float)MathUtil.Exp(MathUtil.Log(value) * (double)step);
	}
}
