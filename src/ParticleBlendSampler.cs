using System;

/// <summary>
/// Blends particle data from two simulation snapshots, held in slots previousIndex and
/// currentIndex, into vertex data at a fraction t between them.
/// </summary>
internal sealed class ParticleBlendSampler : ParticleSamplerBase
{
	private readonly int maxParticles;

	private readonly int[][] colors;

	private readonly int[][] groups;

	private readonly float[][] sizes;

	private readonly Vector32[][] upVectors;

	private readonly Vector3[][] positions;

	private bool anglesDirty;

	private readonly float[][] opacities;

	private readonly FloatVector4[] angleWeights;

	private readonly Vector32[][] rightVectors;

	/// <summary>
	/// Only raw byte buffers and vertex arrays can be written to. Sample returns 0 for anything
	/// else.
	/// </summary>
	public override bool IsSupportedSource(object source)
	{
		if (!(source is ByteBuffer))
		{
			return source is VertexArray;
		}
		return true;
	}

	public override IGridCell Create(RenderContext context)
	{
		return context.Resources.Buffers.CreateCell(GeometryBase.VertexLayout, maxParticles, ShapeFlags.Dynamic);
	}

	/// <summary>
	/// The count is cut to whole vertices that fit in the space left, so the writes never run past
	/// the end. The return value is the number of vertices written.
	/// </summary>
	protected override int EvaluateSource(float t, int offset, int count, int group, object target)
	{
		int written;
		if (target is ByteBuffer)
		{
			ByteBuffer buffer = (ByteBuffer)target;
			count = MathUtil.Min(count, buffer.Remaining / GeometryBase.VertexLayout.Stride);
			written = WriteVertices(t, offset, count, group, buffer);
		}
		else if (target is VertexArray)
		{
			VertexArray vertices = (VertexArray)target;
			ByteBuffer buffer = ((IGridBuffer)vertices).Map(global::Anchor.Start, -1);
			count = MathUtil.Min(count, buffer.Remaining / vertices.Layout.Stride);
			written = WriteVertices(t, offset, count, group, buffer);
			// Flush runs after the writes so the mapped data reaches the array.
			vertices.Flush();
		}
		else
		{
			written = 0;
		}
		return written;
	}

	/// <summary>
	/// Copies the particles of the current segment into slot currentIndex. The angle weights are
	/// marked stale because they depend on this slot.
	/// </summary>
	protected override void LoadSamples(ParticleBuffer buffer)
	{
		anglesDirty = true;
		Point segment = base.states[base.currentIndex];
		float[] ages = buffer.Layout.GetFloats(ParticleBuffer.AgeChannel);
		int[] groupValues = buffer.Layout.GetInts(ParticleBuffer.GroupChannel);
		double[] positionValues = buffer.Layout.GetDoubles(VertexAttribute.Position);
		int[] colorValues = buffer.Layout.GetInts(ParticleBuffer.ColorChannel);
		float[] sizeValues = buffer.Layout.GetFloats(ParticleBuffer.SizeChannel);
		float[] alphaValues = buffer.Layout.GetFloats(ParticleBuffer.AlphaChannel);
		float[] fadeValues = buffer.Layout.GetFloats(ParticleBuffer.FadeChannel);
		float[] rotationValues = buffer.Layout.GetFloats(ParticleBuffer.RotationChannel);
		int count = MathUtil.Min(maxParticles, segment.Count);
		int capacity = buffer.ParticleCount;
		for (int i = 0; i < count; i++)
		{
			// The segment can wrap past the end of the particle store, so indices are taken modulo
			// its particle count.
			int index = (segment.Start + i) % capacity;
			int offset = index * 2;
			// Ages are stored as pairs. A particle counts as expired when the first value of the
			// pair exceeds the second.
			bool expired = ages[offset] > ages[offset + 1];
			groups[base.currentIndex][i] = ((groupValues != null) ? groupValues[index] : 0);
			offset = index * 3;
			positions[base.currentIndex][i] = new Vector3(positionValues[offset], positionValues[offset + 1], positionValues[offset + 2]);
			// Missing channels fall back to neutral values: color -1 (all bits set), size 1 and
			// opacity 1.
			colors[base.currentIndex][i] = ((colorValues != null) ? colorValues[index] : (-1));
			sizes[base.currentIndex][i] = ((sizeValues != null) ? sizeValues[index] : 1f);
			opacities[base.currentIndex][i] = 1f;
			if (alphaValues != null)
			{
				opacities[base.currentIndex][i] *= alphaValues[index];
			}
			if (fadeValues != null)
			{
				opacities[base.currentIndex][i] *= fadeValues[index];
			}
			if (expired)
			{
				// Keeps the low 24 bits and zeroes the top byte, so the blended alpha and opacity
				// fade out toward this snapshot.
				colors[base.currentIndex][i] &= 16777215;
				sizes[base.currentIndex][i] = 1f;
				opacities[base.currentIndex][i] = 0f;
			}
			// With no rotation channel the axes are the identity ones. These equal what the
			// quaternion branch gives for (0, 0, 0, 1).
			if (rotationValues == null)
			{
				upVectors[base.currentIndex][i] = new Vector32(0f, 1f, 0f);
				rightVectors[base.currentIndex][i] = new Vector32(1f, 0f, 0f);
				continue;
			}
			// Rotation is four floats per particle, read as x, y, z, w. Up and right are the
			// second and first rows of that quaternion's rotation matrix.
			offset = index * 4;
			double num = rotationValues[offset];
			double num2 = rotationValues[offset + 1];
			double num3 = rotationValues[offset + 2];
			double num4 = rotationValues[offset + 3];
			double num5 = 2.0 * num * num2;
			double num6 = 2.0 * num3 * num3;
			double num7 = 2.0 * num3 * num4;
			upVectors[base.currentIndex][i] = new Vector32((float)(num5 + num7), (float)(1.0 - 2.0 * num * num - num6), (float)(2.0 * num2 * num3 - 2.0 * num * num4));
			rightVectors[base.currentIndex][i] = new Vector32((float)(1.0 - 2.0 * num2 * num2 - num6), (float)(num5 - num7), (float)(2.0 * num * num3 + 2.0 * num2 * num4));
		}
	}

	/// <summary>
	/// Blends each byte as (a*(256-weight) + b*weight)/256. Weight 0 returns the first color's
	/// bytes and 256 the second's; 128 blends 0xFF with 0x00 to 0x7F. The top byte keeps its place,
	/// while the lowest and third bytes trade places in the result.
	/// </summary>
	[HotPath]
	private static int BlendColor(int first, int second, int weight)
	{
		int inverseWeight = 256 - weight;
		int result = (((first & 0xFF) * inverseWeight + (second & 0xFF) * weight) << 8) & 0xFF0000;
		first >>= 8;
		second >>= 8;
		result |= ((first & 0xFF) * inverseWeight + (second & 0xFF) * weight) & 0xFF00;
		first >>= 8;
		second >>= 8;
		result |= ((first & 0xFF) * inverseWeight + (second & 0xFF) * weight) >> 8;
		first >>= 8;
		second >>= 8;
		return result | (((first & 0xFF) * inverseWeight + (second & 0xFF) * weight) << 16) & -16777216;
	}

	/// <summary>
	/// Spherical interpolation weights sin((1-t)a)/sin a and sin(t*a)/sin a. Example: a = pi/2 and
	/// t = 0.5 give about 0.707 each. Below the sine threshold it falls back to linear weights so
	/// it never divides by a near-zero sine.
	/// </summary>
	[HotPath]
	internal static Vector2f ComputeWeights(float sine, float angle, float t)
	{
		if (sine < 0.0014235718f)
		{
			return new Vector2f(1f - t, t);
		}
		return new Vector2f((float)(MathUtil.Sin(angle * (1f - t)) / (double)sine), (float)(MathUtil.Sin(angle * t) / (double)sine));
	}

	/// <summary>
	/// Returns (sine, angle) of the angle between the two vectors. The clamp keeps rounding from
	/// pushing the cosine outside Acos's domain.
	/// </summary>
	[HotPath]
	internal static Vector2f ComputeAngleWeights(Vector32 first, Vector32 second)
	{
		float cosine = MathUtil.Clamp(first.Dot(second), -1f, 1f);
		return new Vector2f(MathUtil.Sqrt(1f - cosine * cosine), (float)MathUtil.Acos(cosine));
	}

	/// <summary>
	/// Writes one vertex per particle of the given group: position relative to Anchor, right, up,
	/// color, opacity and negated size. Particles with zero opacity or zero blended alpha are
	/// skipped.
	/// </summary>
	private int WriteVertices(float t, int offset, int count, int group, ByteBuffer target)
	{
		Vector3 origin = Anchor;
		int written = 0;
		int[] currentGroups = groups[currentIndex];
		Vector3[] previousPositions = positions[previousIndex];
		Vector3[] currentPositions = positions[currentIndex];
		Vector32[] previousRights = rightVectors[previousIndex];
		Vector32[] currentRights = rightVectors[currentIndex];
		Vector32[] previousUps = upVectors[previousIndex];
		Vector32[] currentUps = upVectors[currentIndex];
		float[] previousOpacities = opacities[previousIndex];
		float[] currentOpacities = opacities[currentIndex];
		int[] previousColors = colors[previousIndex];
		int[] currentColors = colors[currentIndex];
		float[] previousSizes = sizes[previousIndex];
		float[] currentSizes = sizes[currentIndex];
		float inverse = 1f - t;
		// Maps t to the 0..256 color weight. For example, t = 0.5 gives 128 and t = 1 gives 256.
		int colorWeight = (int)(t * 256f + 0.5);
		// The angle weights depend only on the two snapshots. They are worked out once after each
		// load and reused for every t and group.
		if (anglesDirty)
		{
			anglesDirty = false;
			for (int i = 0; i < count; i++)
			{
				// Current particle i matches previous particle i + offset, because the previous
				// segment starts earlier.
				int previous = i + offset;
				Vector2f up = ComputeAngleWeights(previousUps[previous], currentUps[i]);
				Vector2f right = ComputeAngleWeights(previousRights[previous], currentRights[i]);
				angleWeights[i] = new FloatVector4(up.X, up.Y, right.X, right.Y);
			}
		}
		for (int j = 0; j < count; j++)
		{
			if (currentGroups[j] != group)
			{
				continue;
			}
			int previous = j + offset;
			float opacity = previousOpacities[previous] * inverse + currentOpacities[j] * t;
			if (opacity == 0f)
			{
				continue;
			}
			int color = BlendColor(previousColors[previous], currentColors[j], colorWeight);
			if ((color & 0xFF000000u) == 0)
			{
				continue;
			}
			FloatVector4 weights = angleWeights[j];
			Vector2f upWeights = ComputeWeights(weights.X, weights.Y, t);
			Vector2f rightWeights = ComputeWeights(weights.Z, weights.W, t);
			Vector3 previousPosition = previousPositions[previous];
			Vector3 currentPosition = currentPositions[j];
			// The anchor is subtracted in double before the cast to float, so large coordinates
			// keep their precision.
			target.PutFloat((float)(previousPosition.X * inverse + currentPosition.X * t - (double)origin.X));
			target.PutFloat((float)(previousPosition.Y * inverse + currentPosition.Y * t - (double)origin.Y));
			target.PutFloat((float)(previousPosition.Z * inverse + currentPosition.Z * t - (double)origin.Z));
			Vector32 previousVector = previousRights[previous];
			Vector32 currentVector = currentRights[j];
			target.PutFloat(previousVector.X * rightWeights.X + currentVector.X * rightWeights.Y);
			target.PutFloat(previousVector.Y * rightWeights.X + currentVector.Y * rightWeights.Y);
			target.PutFloat(previousVector.Z * rightWeights.X + currentVector.Z * rightWeights.Y);
			previousVector = previousUps[previous];
			currentVector = currentUps[j];
			target.PutFloat(previousVector.X * upWeights.X + currentVector.X * upWeights.Y);
			target.PutFloat(previousVector.Y * upWeights.X + currentVector.Y * upWeights.Y);
			target.PutFloat(previousVector.Z * upWeights.X + currentVector.Z * upWeights.Y);
			target.PutInt32(color);
			target.PutFloat(opacity);
			target.PutFloat(0f - (previousSizes[previous] * inverse + currentSizes[j] * t));
			written++;
		}
		return written;
	}
}
