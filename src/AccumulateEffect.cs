internal sealed class AccumulateEffect : ChannelEffectBase
{
	/// <summary>
	/// Velocity is updated from acceleration first. Position then moves by the already updated
	/// velocity, so reordering the loops changes the result.
	/// </summary>
	public override void ProcessRange(int start, int count)
	{
		int num = start * 3;
		if (inputX != null)
		{
			for (int i = 0; i < count; i++)
			{
				forces[num] += inputX[num] * timeStep;
				num++;
				forces[num] += inputX[num] * timeStep;
				num++;
				forces[num] += inputX[num] * timeStep;
				num++;
			}
		}
		num = start * 3;
		for (int j = 0; j < count; j++)
		{
			accumulator[num] += forces[num] * timeStep;
			num++;
			accumulator[num] += forces[num] * timeStep;
			num++;
			accumulator[num] += forces[num] * timeStep;
			num++;
		}
	}

	protected override void BindOutputs(Mesh mesh)
	{
		mesh.Require(ParticleBuffer.VelocityChannel);
	}
}
