internal sealed class FalloffEffect : ChannelEffectBase
{
	private readonly double strength;

	private readonly Vector3 center;

	public FalloffEffect(double strength, Vector3 center)
	{
		this.strength = strength;
		this.center = center;
	}

	/// <summary>
	/// Adds a velocity change of timeStep * strength toward center. Because the offset is divided
	/// by its length, the change does not depend on distance.
	/// </summary>
	public override void ProcessRange(int start, int count)
	{
		int num = start * 3;
		while (count-- > 0)
		{
			double num2 = center.X - accumulator[num];
			double num3 = center.Y - accumulator[num + 1];
			double num4 = center.Z - accumulator[num + 2];
			double num5 = timeStep * strength / GeometryUtil.Length(num2, num3, num4);
			num2 *= num5;
			num3 *= num5;
			num4 *= num5;
			forces[num++] += (float)num2;
			forces[num++] += (float)num3;
			forces[num++] += (float)num4;
		}
	}

	protected override void BindOutputs(Mesh mesh)
	{
		mesh.Require(ParticleBuffer.VelocityChannel);
	}
}
