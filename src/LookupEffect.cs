internal sealed partial class LookupEffect : ChannelEffectBase
{
	private readonly INumber colorGradient;

	private readonly IVectorLike sizeCurve;

	private readonly IVectorLike alphaCurve;

	/// <summary>
	/// Step runs the same lookup as ProcessRange.
	/// </summary>
	public override void Step(int start, int count)
	{
		ProcessRange(start, count);
	}

	public override void ProcessRange(int start, int count)
	{
		// Curves are sampled over 0 to Dimension - 1, so the ratio in 0..1 spans the whole curve;
		// -1 is never used, since an absent curve is not evaluated.
		int sizeScale = ((sizeCurve != null) ? (sizeCurve.Dimension - 1) : (-1));
		int alphaScale = ((alphaCurve != null) ? (alphaCurve.Dimension - 1) : (-1));
		while (count-- > 0)
		{
			// The age channel holds two floats per particle; the first divided by the second,
			// clamped to 0..1, is the lookup position.
			int offset = start * 2;
			float value = inputY[offset + 1];
			// Particles whose second value is zero or less are skipped and keep their outputs.
			if (!(value <= 0f))
			{
				value = MathUtil.Clamp(inputY[offset] / value, 0f, 1f);
				if (outputIndices != null)
				{
					// With no gradient, -1 is passed as the color.
					outputIndices[start] = PackedColor.ToArgb8888((colorGradient == null) ? (-1L) : colorGradient.ColorAt(value), true);
				}
				if (outputA != null)
				{
					outputA[start] = (float)((sizeCurve != null) ? sizeCurve.Evaluate(value * sizeScale) : 1.0);
				}
				if (outputC != null)
				{
					outputC[start] = (float)((alphaCurve != null) ? alphaCurve.Evaluate(value * alphaScale) : 1.0);
				}
			}
			start++;
		}
	}

	/// <summary>
	/// Only channels with a configured source are required.
	/// </summary>
	protected override void BindOutputs(Mesh mesh)
	{
		if (colorGradient != null)
		{
			mesh.Require(ParticleBuffer.ColorChannel);
		}
		if (sizeCurve != null)
		{
			mesh.Require(ParticleBuffer.SizeChannel);
		}
		if (alphaCurve != null)
		{
			mesh.Require(ParticleBuffer.AlphaChannel);
		}
	}
}
