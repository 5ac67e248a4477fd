/// <summary>
/// Specializes the sample grid for long, with 8-byte elements, clearing and copying through
/// ArrayUtil, and uniform-value tests. Move rescales every visible sample linearly with rounding,
/// bounded by the whole long range.
/// </summary>
internal abstract class LongSampleBuffer : SampleBuffer<long>
{
	#region Operations

	public override void Move(double scale, double offset = 0)
	{
		ScaleClamped(scale, offset, long.MinValue, long.MaxValue);
	}

	#endregion

	#region Properties

	protected override int ElementSize
	{
		get { return 8; }
	}

	#endregion

	#region Fields
	#endregion

	#region Construction and Destruction

	protected LongSampleBuffer(int width, int height, int startIndex, int scanSize,
		int channels, long[] buffer) :
		base(width, height, startIndex, scanSize, channels, buffer)
	{
	}

	#endregion

	#region Methods

	protected sealed override void FillRange(long[] buffer, int index, int count)
	{
		ArrayUtil.Clear(buffer, index, count);
	}

	protected sealed override void CopyRange(long[] buffer1, int index1,
		long[] buffer2, int index2, int count)
	{
		ArrayUtil.Copy(buffer1, index1, buffer2, index2, count);
	}

	protected sealed override bool RangeEquals(long[] buffer, int index,
		long value, int count)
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

	protected override void ScaleClamped(double alpha, double beta, long valueMin,
		long valueMax)
	{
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
				// As in the int type, 0.5 is added before truncation, so alpha 0.5 turns 7 into
				// 3.5 + 0.5 = 4. The arithmetic runs in double, which holds integers exactly only
				// up to 2^53.
				Storage[index] = (long)MathUtil.Clamp(alpha * Storage[index] +
					beta + 0.5, valueMin, valueMax);
				index++;
			}
		}
	}

	#endregion
}
