/// <summary>
/// Adds a constant acceleration to each particle's velocity: acceleration times the step is
/// computed once per call and added to the three velocity components of each particle.
/// </summary>
internal sealed class TintEffect : ChannelEffectBase
{
	private readonly Vector3 acceleration;

	public TintEffect(Vector3 acceleration)
	{
		this.acceleration = acceleration;
	}

	public override void ProcessRange(int start, int count)
	{
		Vector32 delta = new Vector32((float)(acceleration.X * (double)timeStep), (float)(acceleration.Y * (double)timeStep), (float)(acceleration.Z * (double)timeStep));
		int offset = start * 3;
		while (count-- > 0)
		{
			forces[offset++] += delta.X;
			forces[offset++] += delta.Y;
			forces[offset++] += delta.Z;
		}
	}

	protected override void BindOutputs(Mesh mesh)
	{
		mesh.Require(ParticleBuffer.VelocityChannel);
	}
}
