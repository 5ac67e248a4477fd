internal sealed class RotationEffect : ChannelEffectBase
{
	/// <summary>
	/// Rotation is four floats per particle and angular velocity three. The step rotation is
	/// applied on the left, and the result is renormalized so rounding does not build up.
	/// </summary>
	public override void ProcessRange(int start, int count)
	{
		for (int i = 0; i < count; i++)
		{
			int index = i + start;
			int num = index * 3;
			int num2 = index * 4;
			Quaternion rotation = Quaternion.FromAngularVelocity(timeStep, positionsA[num], positionsA[num + 1], positionsA[num + 2]).Multiply(outputB[num2], outputB[num2 + 1], outputB[num2 + 2], outputB[num2 + 3]).Normalized();
			outputB[num2] = (float)rotation.X;
			outputB[num2 + 1] = (float)rotation.Y;
			outputB[num2 + 2] = (float)rotation.Z;
			outputB[num2 + 3] = (float)rotation.W;
		}
	}

	protected override void BindOutputs(Mesh mesh)
	{
		mesh.Require(ParticleBuffer.RotationChannel);
		mesh.Require(ParticleBuffer.AngularVelocityChannel);
	}
}
