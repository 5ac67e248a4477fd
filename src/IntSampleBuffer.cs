/// <summary>
/// Specializes the sample grid for int, with 4-byte elements and clearing and copying through
/// ArrayUtil. Ranges are compared element by element, and the 16.16 shift passes straight to the
/// integer cubic or spline routines of InterpolationFilters. ScaleClamped maps each visible sample
/// linearly and rounds the result.
/// </summary>
internal abstract class IntSampleBuffer : SampleBuffer<int>
{
	#region Operations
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

	protected IntSampleBuffer(int width, int height, int startIndex, int scanSize,
		int channels, int[] buffer) :
		base(width, height, startIndex, scanSize, channels, buffer)
	{
	}

	#endregion

	#region Methods

	protected sealed override void FillRange(int[] buffer, int index, int count)
	{
		ArrayUtil.Clear(buffer, index, count);
	}

	protected sealed override void CopyRange(int[] buffer1, int index1,
		int[] buffer2, int index2, int count)
	{
		ArrayUtil.Copy(buffer1, index1, buffer2, index2, count);
	}

	protected sealed override bool RangeEquals(int[] buffer1, int index1,
		int[] buffer2, int index2, int count)
	{
		while (count-- > 0)
		{
			int value1 = buffer1[index1];
			int value2 = buffer2[index2];

			if (value1 != value2)
			{
				return false;
			}

			index1++;
			index2++;
		}

		return true;
	}

	protected sealed override bool RangeEquals(int[] buffer, int index,
		int value, int count)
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

	protected override int InterpolateSample(int value1, int value2, int value3,
		int value4, int shift, bool rounded)
	{
		if (!rounded)
		{
			// The fixed-point shift is passed unconverted, unlike the float type, which divides it
			// by 65536.
			return InterpolationFilters.CubicInterpolate(value1, value2, value3, value4, shift);
		}
		else
		{
			return InterpolationFilters.SplineInterpolate(value1, value2, value3, value4, shift);
		}
	}

	protected internal override int FilterSample(int index, int xSpan,
		int ySpan, bool rounded)
	{
		if (!rounded)
		{
			return InterpolationFilters.CubicInterpolate(Storage, index, ChannelCount,
				StrideBytes, xSpan, ySpan);
		}
		else
		{
			return InterpolationFilters.SplineInterpolate(Storage, index, ChannelCount,
				StrideBytes, xSpan, ySpan);
		}
	}

	protected override void ScaleClamped(double alpha, double beta, int valueMin,
		int valueMax)
	{
		// Identity scaling is skipped.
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
				// The value is clamped in double before the cast, so it fits the int range. Adding
				// 0.5 and then truncating rounds non-negative results half up: alpha 1.5 turns 3
				// into 4.5 + 0.5 = 5, and turns 2 into 3.5, which becomes 3.
				Storage[index] = (int)MathUtil.Clamp(alpha * Storage[index] + beta + 0.5,
					valueMin, valueMax);
				index++;
			}
		}
	}

	#endregion
}
