/// <summary>
/// Integrates each particle's orientation: a quaternion from angular velocity times the step is
/// multiplied onto the stored rotation, renormalized and written back.
/// </summary>
internal sealed class RotationEffect : ChannelEffectBase
{
	public override void ProcessRange(int start, int count)
	{
		for (int i = 0; i < count; i++)
		{
			int index = i + start;
			// Angular velocity has three floats per particle, rotation four in X, Y, Z, W order.
			int vectorOffset = index * 3;
			int quaternionOffset = index * 4;
			// Renormalizing keeps float rounding from drifting the quaternion off unit length over
			// many steps.
			Quaternion rotation = Quaternion.FromAngularVelocity(timeStep, positionsA[vectorOffset], positionsA[vectorOffset + 1], positionsA[vectorOffset + 2]).Multiply(outputB[quaternionOffset], outputB[quaternionOffset + 1], outputB[quaternionOffset + 2], outputB[quaternionOffset + 3]).Normalized();
			outputB[quaternionOffset] = (float)rotation.X;
			outputB[quaternionOffset + 1] = (float)rotation.Y;
			outputB[quaternionOffset + 2] = (float)rotation.Z;
			outputB[quaternionOffset + 3] = (float)rotation.W;
		}
	}

	protected override void BindOutputs(Mesh mesh)
	{
		mesh.Require(ParticleBuffer.RotationChannel);
		mesh.Require(ParticleBuffer.AngularVelocityChannel);
	}
}
