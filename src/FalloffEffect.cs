/// <summary>
/// Pulls each particle's velocity toward a fixed center by a fixed amount per step.
/// </summary>
internal sealed class FalloffEffect : ChannelEffectBase
{
	private readonly double strength;

	private readonly Vector3 center;

	public FalloffEffect(double strength, Vector3 center)
	{
		this.strength = strength;
		this.center = center;
	}

	public override void ProcessRange(int start, int count)
	{
		int offset = start * 3;
		while (count-- > 0)
		{
			double dx = center.X - accumulator[offset];
			double dy = center.Y - accumulator[offset + 1];
			double dz = center.Z - accumulator[offset + 2];
			// Scales the offset to length timeStep × strength; strength 2, step 0.5 and distance 4
			// give scale 0.25 and a change of length 1.
			double scale = timeStep * strength / GeometryUtil.Length(dx, dy, dz);
			dx *= scale;
			dy *= scale;
			dz *= scale;
			forces[offset++] += (float)dx;
			forces[offset++] += (float)dy;
			forces[offset++] += (float)dz;
		}
	}

	protected override void BindOutputs(Mesh mesh)
	{
		mesh.Require(ParticleBuffer.VelocityChannel);
	}
}
