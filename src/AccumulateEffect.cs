/// <summary>
/// Advances each particle in the range by one step: velocity gains acceleration times the step,
/// then position gains velocity times the step, three components per particle.
/// </summary>
internal sealed class AccumulateEffect : ChannelEffectBase
{
	public override void ProcessRange(int start, int count)
	{
		int offset = start * 3;
		if (inputX != null)
		{
			for (int i = 0; i < count; i++)
			{
				forces[offset] += inputX[offset] * timeStep;
				offset++;
				forces[offset] += inputX[offset] * timeStep;
				offset++;
				forces[offset] += inputX[offset] * timeStep;
				offset++;
			}
		}
		// Rewind to the start of the range, so positions move by the velocities just updated
		// above.
		offset = start * 3;
		for (int j = 0; j < count; j++)
		{
			accumulator[offset] += forces[offset] * timeStep;
			offset++;
			accumulator[offset] += forces[offset] * timeStep;
			offset++;
			accumulator[offset] += forces[offset] * timeStep;
			offset++;
		}
	}

	protected override void BindOutputs(Mesh mesh)
	{
		mesh.Require(ParticleBuffer.VelocityChannel);
	}
}
