/// <summary>
/// Decodes TIFF LZW data from the source stream into a forward-only byte stream. ReadCode pulls
/// variable-width codes, most significant bit first, and ReadInto turns each code into bytes queued
/// in mOutput. The dictionary is kept as parent links plus one byte per entry, which ExtractBytes
/// walks to rebuild any string. Reset sets the starting code width and dictionary size, which the
/// constructor leaves at zero, so it has to run before the first read.
/// </summary>
internal sealed class TiffLzwStream : TiffStreamBase
{
	private int mInput;
	private int mBits;
	private IDeque<sbyte> mOutput;
	private int mDictionaryCount;
	[Borrowed]
	private ByteBuffer mBuffer;
	private int mCodeLength;
	private int mOldCode;
	private int[] mParentCodes;
	private sbyte[] mValues;
	[Borrowed]
	private ByteBuffer mOneByte;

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
		int x = buffer.Remaining;

		int count = 0;
		while (x > 0)
		{
			if (mOutput.Length == 0)
			{
				int code = ReadCode(mCodeLength);
				// Code 257 ends the data; ReadCode also returns it when the input runs out.
				if (code == 257)
					break;

				if (code == 256)
				{
					// Code 256 clears the dictionary back to its 258 fixed entries and 9-bit
					// codes; the next code is a single byte, emitted directly.
					mDictionaryCount = 258;
					code = ReadCode(mCodeLength = 9);
					if (code == 257)
						break;

					mOutput.AddLast((sbyte)(mOldCode = code));
					continue;
				}
				else if (code < mDictionaryCount)
				{
					// A known code is expanded into mOutput, and the new entry is the previous
					// string plus the first byte of that expansion.
					mValues[mDictionaryCount] = ExtractBytes(code);
					mParentCodes[mDictionaryCount] = mOldCode;
				}
				else if (code == mDictionaryCount)
				{
					// A code equal to the next free slot means the previous string plus its own
					// first byte, so the previous string is expanded and that byte appended.
					sbyte value = ExtractBytes(mOldCode);
					mOutput.AddLast(value);
					mValues[mDictionaryCount] = value;
					mParentCodes[mDictionaryCount] = mOldCode;
				}
				else
					throw ErrorFactory.InvalidData("Image_File_Reader_Tiff_Lzw.Read", "TIFF", this, "no support for old-style LZW");

				mOldCode = code;
				mDictionaryCount++;
				// Code widths grow one entry before each power of two: at 511, 1023 and 2047
				// entries.
				if (mDictionaryCount == 511)
					mCodeLength = 10;
				else if (mDictionaryCount == 1023)
					mCodeLength = 11;
				else if (mDictionaryCount == 2047)
					mCodeLength = 12;
				else if (mDictionaryCount == 4095)
					throw ErrorFactory.InvalidData("Image_File_Reader_Tiff_Lzw.Read", "TIFF", this, "corrupt data stream");
			}

			if (mOutput.Length == 0)
				break;

			int length = MathUtil.Min(mOutput.Length, x);
			for (int i = 0; i < length; i++)
				buffer.PutByte(mOutput.RemoveFirst());

			count += length;
			x -= length;
		}
		return count;
	}

	public override int ReadByte()
	{
		mOneByte.Rewind();
		return ReadInto(mOneByte) == 0 ? -1 : (mOneByte.GetByteAt(0) & 0xff);
	}

	protected override void ReleaseResources()
	{
		if (mBuffer != null)
		{
			mBuffer.Dispose();
			mBuffer = null;
		}
		if (mOneByte != null)
		{
			mOneByte.Dispose();
			mOneByte = null;
		}
		mOutput = null;
		mValues = null;
		mParentCodes = null;

		base.ReleaseResources();
	}

	internal TiffLzwStream([Borrowed] BinaryStream stream)
		: base(stream)
	{
		mBuffer = ByteBuffer.Allocate(1024);
		mBuffer.Flip();
		mOneByte = ByteBuffer.Allocate(1);
		mOutput = new Deque<sbyte>(4096);

		mParentCodes = new int[1 << 12];
		mValues = new sbyte[1 << 12];
		// The 256 root entries have parent -1, which ends the walk in ExtractBytes.
		for (int i = 0; i < 256; i++)
		{
			mParentCodes[i] = -1;
			mValues[i] = (sbyte)i;
		}
	}

	private bool Fill()
	{
		if (mBuffer.Remaining > 0)
			return true;

		long count = Source.ReadInto(mBuffer.Rewind());
		mBuffer.Flip();
		return count > 0;
	}

	private int ReadCode(int bits)
	{
		while (mBits < bits)
		{
			int c = ReadInput();
			if (c < 0)
				return 257;

			mInput = (mInput << 8) | c;
			mBits += 8;
		}

		mBits -= bits;
		return (mInput >> mBits) & ((1 << bits) - 1);
	}

	private int ReadInput()
	{
		if (!Fill())
			return -1;
		return mBuffer.ReadByte() & 0xff;
	}

	internal override void Reset()
	{
		base.Reset();

		mDictionaryCount = 258;
		mCodeLength = 9;
		mOldCode = -1;
		mBuffer.Rewind().Flip();
		mOutput.Clear();

		mInput = 0;
		mBits = 0;
	}

	private sbyte ExtractBytes(int code)
	{
		sbyte result;
		// Walks from the code to its root, adding each byte to the front of mOutput so the string
		// comes out in order; the returned value is the root, which is the string's first byte.
		do {
			mOutput.AddFirst(result = mValues[code]);
			code = mParentCodes[code];
		} while (code >= 0);
		return result;
	}
}
