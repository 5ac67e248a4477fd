/// <summary>
/// Specializes the sample grid for float, with 4-byte elements and clearing and copying through
/// ArrayUtil. Ranges are compared element by element, and the 16.16 fixed-point fractions become
/// doubles for MathUtil's cubic or spline interpolation. Move and ScaleClamped apply a linear scale
/// to every visible sample, bounded by the finite float range.
/// </summary>
internal abstract class FloatSampleBuffer : SampleBuffer<float>
{
	#region Operations

	public override void Move(double scale, double offset = 0)
	{
		ScaleClamped(scale, offset, float.MinValue, float.MaxValue);
	}

	#endregion

	#region Properties

	protected sealed override int ElementSize
	{
		get { return 4; }
	}

	#endregion

	#region Fields
	#endregion

	#region Construction and Destruction

	protected FloatSampleBuffer(int width, int height, int channels) :
		base(width, height, channels)
	{
	}

	protected FloatSampleBuffer(int width, int height, int startIndex, int scanSize,
		int channels, float[] buffer) :
		base(width, height, startIndex, scanSize, channels, buffer)
	{
	}

	#endregion

	#region Methods

	protected sealed override void FillRange(float[] buffer, int index, int count)
	{
		ArrayUtil.Clear(buffer, index, count);
	}

	protected sealed override void CopyRange(float[] buffer1, int index1,
		float[] buffer2, int index2, int count)
	{
		ArrayUtil.Copy(buffer1, index1, buffer2, index2, count);
	}

	protected sealed override bool RangeEquals(float[] buffer1, int index1,
		float[] buffer2, int index2, int count)
	{
		// The != test follows IEEE rules, so any NaN makes the ranges unequal, while 0 and -0
		// compare equal.
		while (count-- > 0)
		{
			float value1 = buffer1[index1];
			float value2 = buffer2[index2];

			if (value1 != value2)
			{
				return false;
			}

			index1++;
			index2++;
		}

		return true;
	}

	protected sealed override bool RangeEquals(float[] buffer, int index,
		float value, int count)
	{
		while (count-- > 0)
		{
			if (buffer[index] != value)
			{
				return false;
			}

			index++;
		}

		return true;
	}

	protected override float InterpolateSample(float value1, float value2,
		float value3, float value4, int shift, bool rounded)
	{
		if (!rounded)
		{
			// The 16.16 fraction becomes a double in [0, 1), so shift 32768 gives 0.5. Setting
			// rounded selects the spline form instead of cubic.
			return (float)MathUtil.CubicInterpolate(value1, value2, value3, value4,
				shift / 65536.0);
		}
		else
		{
			return (float)MathUtil.SplineInterpolate(value1, value2, value3, value4, shift / 65536.0);
		}
	}

	protected internal override float FilterSample(int index, int xSpan,
		int ySpan, bool rounded)
	{
		if (!rounded)
		{
			// The 4x4 filter receives the raw array index, the channel step and the row stride,
			// all counted in elements.
			return InterpolationFilters.CubicInterpolate(Storage, index, ChannelCount,
				StrideBytes, xSpan, ySpan);
		}
		else
		{
			return InterpolationFilters.SplineInterpolate(Storage, index, ChannelCount,
				StrideBytes, xSpan, ySpan);
		}
	}

	protected override void ScaleClamped(double alpha, double beta, float valueMin,
		float valueMax)
	{
		// Identity scaling leaves the samples untouched, so the pass is skipped.
		if (alpha == 1 && beta == 0)
		{
			return;
		}

		int bufferWidth = ColumnCount * ChannelCount;

		for (int y = 0; y < RowCount; y++)
		{
			int index = Offset(y);

			for (int x = 0; x < bufferWidth; x++)
			{
				// No 0.5 rounding bias is applied here, unlike the integer types, so alpha 2 and
				// beta 1 turn 1.25 into 3.5. Row starts come from Offset(y), which skips stride
				// padding.
				Storage[index] = (float)MathUtil.Clamp(alpha * Storage[index] +
					beta, valueMin, valueMax);
				index++;
			}
		}
	}

	#endregion
}
