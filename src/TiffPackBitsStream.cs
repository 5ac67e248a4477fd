/// <summary>
/// Decodes PackBits data one byte at a time. A header byte of 0 to 127 copies the next n + 1 bytes,
/// 129 to 255 repeats the following byte, and 128 is skipped.
/// </summary>
internal sealed class TiffPackBitsStream : TiffStreamBase
{
	private int mBytes;
	private int mGapBytes;
	private int mGapByte;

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
		int bytesToRead = buffer.Remaining;
		for (int i = 0; i < bytesToRead; i++)
		{
			int number;
			if ((number = ReadByte()) == -1)
				return i;
			buffer.PutByte((sbyte)number);
		}
		return bytesToRead;
	}

	public override int ReadByte()
	{
		while (true)
		{
			if (mBytes > 0)
			{
				--mBytes;
				return Source.ReadUInt8();
			}
			if (mGapBytes > 0)
			{
				--mGapBytes;
				return mGapByte;
			}

			int n;
			while ((n = Source.ReadByte()) == 128)
				;
			if (n == -1)
				return n;

			if (n <= 127)
				mBytes = n + 1;
			else
			{
				// (~n + 2) & 255 equals 257 - n, so a header of 254 repeats the byte 3 times.
				mGapBytes = (~n + 2) & 255;
				mGapByte = Source.ReadUInt8();
			}
		}
	}

	internal TiffPackBitsStream([Borrowed] BinaryStream stream)
		: base(stream)
	{ }

	internal override void Reset()
	{
		base.Reset();

		mBytes = mGapBytes = 0;
	}
}
