/// <summary>
/// Undoes horizontal differencing on bytes read through a parent TIFF stream. Each byte is added to
/// the last output byte at the same position modulo mBytes, with sbyte wraparound. With mBytes set
/// to 3, deltas 10, 20, 30, 5, 5, 5 become 10, 20, 30, 15, 25, 35.
/// </summary>
internal sealed class TiffPredictorStream : TiffStreamBase
{
	private sbyte[] mBuffer;
	internal int ColumnIndex;
	private readonly int mBytes;
	private TiffStreamBase mParent;

	public override bool CanSeek
	{
		get { return false; }
	}

	public override long Length
	{
		get { return 0; }
	}

	public override int ReadInto(ByteBuffer buffer)
	{
		int index = buffer.Position;
		int count = Source.ReadInto(buffer);
		if (count == 0)
			return 0;

		for (int i = 0; i < count; i++)
		{
			int x = ColumnIndex++ % mBytes;
			buffer.SetByteAt(index + i, mBuffer[x] = (sbyte)(buffer.GetByteAt(index + i) + mBuffer[x]));
		}

		return count;
	}

	public override int ReadByte()
	{
		int sample;
		if ((sample = Source.ReadByte()) < 0)
			return -1;

		int index = ColumnIndex++ % mBytes;
		sample += mBuffer[index];
		return (mBuffer[index] = (sbyte)sample) & 255;
	}

	protected override void ReleaseResources()
	{
		mBuffer = null;
		mParent = null;

		base.ReleaseResources();
	}

	internal TiffPredictorStream([Borrowed] TiffStreamBase parent, int bytes)
		: base(parent)
	{
		mParent = parent;

		mBuffer = new sbyte[mBytes = bytes];
	}

	internal override void RestorePosition()
	{
		mParent.RestorePosition();

		// Restoring the parent's position also clears the history and ColumnIndex, so decoding
		// restarts from zero.
		for (int i = 0; i < mBytes; i++)
			mBuffer[i] = 0;
		ColumnIndex = 0;
	}

	internal override void MarkPosition()
	{
		mParent.MarkPosition();
	}

	internal override void Reset()
	{
		// Only the parent is reset; the history and ColumnIndex keep their values.
		mParent.Reset();
	}
}
