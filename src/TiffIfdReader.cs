/// <summary>
/// Reads one TIFF image file directory, in classic or BigTIFF layout, from a shared stream. The
/// constructor records each entry's tag, type, count and the stream position of its value field.
/// TryFindField or RequireField then selects an entry, moves the stream to it, and sets the type,
/// count and inline state that the Read methods rely on. A Read call therefore has to follow a
/// successful find.
/// </summary>
internal sealed class TiffIfdReader
{
	private readonly bool mIsBigTiff;

	private long mCount;
	private readonly long[] mCounts;

	private bool mValueIsInline;
	private readonly long[] mOffsets;

	private int mValueAdjust;
	private readonly BinaryStream mStream;
	private readonly int[] mTags;
	private int mType;
	private readonly int[] mTypes;

	public TiffIfdReader RequireField(int tag)
	{
		// Returns this so that a lookup can chain straight into a Read call.
		if (!TryFindField(tag))
			throw ErrorFactory.InvalidData("Image_File_Reader_Tiff_Ifd.GetMandatoryField", "TIFF", mStream, TextBuilder.CreateParser("missing tag: 0x#").Insert(tag, NumberStyle.Hexadecimal));
		return this;
	}

	public bool TryFindField(int tag)
	{
		// Linear search that stops at the first entry with the tag, so any later duplicates are
		// never seen.
		for (int i = 0; i < mTags.Length; i++)
			if (mTags[i] == tag)
			{
				mType = mTypes[i];
				mCount = mCounts[i];
				mStream.Position = mOffsets[i];

				long length;
				switch (mType)
				{
					case 1: // byte
					case 2: // ascii
					case 6: // sbyte
						length = 1;
						break;
					case 3: // word
					case 8: // sword
						length = 2;
						break;
					case 4: // dword
					case 9: // sdword
					case 11: // float
						length = 4;
						break;
					case 5: // rational
					case 10: // srational
					case 12: // double
					case 16: // long8
					case 17: // slong8
					case 18: // ifd8
						length = 8;
						break;
					default:
						throw ErrorFactory.InvalidData("Image_File_Reader_Tiff_Ifd.GetOptionalField", "TIFF", mStream, TextBuilder.CreateParser("unknown field type: 0x#").Insert(mType, NumberStyle.Hexadecimal));
				}
				// Dividing the stream length by the element size rejects counts that could not fit
				// in the file before length * mCount is formed, which also keeps that product from
				// overflowing.
				if (mCount < 0 || mCount > mStream.Length / length)
					throw ErrorFactory.InvalidData("Image_File_Reader_Tiff_Ifd.GetOptionalField", "TIFF", mStream, "invalid field value count");
				length *= mCount;
				if (mIsBigTiff)
				{
					// Values whose total size fits the 8-byte (BigTIFF) or 4-byte field are stored
					// in the field itself; mValueAdjust is the unused remainder to skip. For
					// example, one 2-byte word in a classic field leaves 2.
					mValueIsInline = length <= 8;
					mValueAdjust = (int)(mValueIsInline ? 8 - length : 0);
				}
				else
				{
					mValueIsInline = length <= 4;
					mValueAdjust = (int)(mValueIsInline ? 4 - length : 0);
				}
				return true;
			}

		// On a miss the stream position is left unchanged and the type and count are cleared.
		mType = 0;
		mCount = 0;
		return false;
	}

	public double[] ReadDoubles()
	{
		double[] result = new double[mCount];
		if (mValueIsInline)
		{
			for (int i = 0; i < result.Length; i++)
				result[i] = ReadFieldValueAsNumber();

			mStream.Skip(mValueAdjust);
		}
		else
		{
			// Values stored elsewhere are reached through an offset held in the field; the
			// position is pushed before jumping there and popped afterwards.
			long offset = mIsBigTiff ? mStream.ReadInt64() : mStream.ReadUInt32();
			mStream.PushPosition();
			mStream.Position = offset;

			for (int i = 0; i < mCount; i++)
				result[i] = ReadFieldValueAsNumber();

			mStream.PopPosition();
		}
		return result;
	}

	public long[] ReadLongs()
	{
		long[] result = new long[mCount];
		if (mValueIsInline)
		{
			for (int i = 0; i < result.Length; i++)
				result[i] = ReadFieldValueAsInteger();

			mStream.Skip(mValueAdjust);
		}
		else
		{
			long offset = mIsBigTiff ? mStream.ReadInt64() : mStream.ReadUInt32();
			mStream.PushPosition();
			mStream.Position = offset;

			for (int i = 0; i < mCount; i++)
				result[i] = ReadFieldValueAsInteger();

			mStream.PopPosition();
		}
		return result;
	}

	public string[] ReadStrings()
	{
		char[] buffer;
		// A count of 0 or 1 holds at most the terminator, so a single NUL is used and the result
		// is an empty array.
		if (mCount < 2)
			buffer = new[] { (char)0 };
		else
		{
			buffer = new char[mCount];
			if (mValueIsInline)
			{
				for (int i = 0; i < buffer.Length; i++)
					buffer[i] = ReadFieldValueAsCharacter();

				mStream.Skip(mValueAdjust);
			}
			else
			{
				long offset = mIsBigTiff ? mStream.ReadInt64() : mStream.ReadUInt32();
				mStream.PushPosition();
				mStream.Position = offset;

				for (int i = 0; i < mCount; i++)
					buffer[i] = ReadFieldValueAsCharacter();

				mStream.PopPosition();
			}
		}

		int start = 0, end = 0;
		IIndexedList<string> strings = new ArrayList<string>(12);
		// Splits on NUL characters and drops empty pieces, so "ab\0\0c" gives "ab" and "c"; a last
		// piece with no terminator is still kept.
		while (end < buffer.Length)
		{
			if (buffer[end] != 0)
				++end;
			else
			{
				if (start < end)
					strings.Add(StringUtil.Substring(buffer, start, end - start));
				start = ++end;
			}
		}
		if (start < end)
			strings.Add(StringUtil.Substring(buffer, start, end - start));

		return strings.ToArray();
	}

	public long ReadSingleLong()
	{
		// Reads the value in place and then skips the padding, so it assumes a single inline
		// value.
		long result = ReadFieldValueAsInteger();
		mStream.Skip(mValueAdjust);
		return result;
	}

	public string ReadFirstString()
	{
		string[] values = ReadStrings();
		if (values.Length == 0)
			return string.Empty;
		return values[0];
	}

	internal TiffIfdReader(BinaryStream stream, bool isBigTiff)
	{
		mStream = stream;
		mIsBigTiff = isBigTiff;

		long entries = isBigTiff ? stream.ReadInt64() : stream.ReadUInt16();
		int entryLength = isBigTiff ? 20 : 12;
		if (entries < 0 || entries > (stream.Length - stream.Position) / entryLength)
			throw ErrorFactory.InvalidData("Image_File_Reader_Tiff_Ifd.TiffIfdReader", "TIFF", stream, "invalid directory entry count");
		int count = (int)entries;
		mTags = new int[count];
		mTypes = new int[count];
		mCounts = new long[count];
		mOffsets = new long[count];

		for (int i = 0; i < count; i++)
		{
			mTags[i] = stream.ReadUInt16();
			mTypes[i] = stream.ReadUInt16();
			if (isBigTiff)
				mCounts[i] = stream.ReadInt64();
			else
				mCounts[i] = stream.ReadUInt32();
			mOffsets[i] = stream.Position;
			stream.Skip(isBigTiff ? 8 : 4);
		}
	}

	private char ReadFieldValueAsCharacter()
	{
		if (mType == 2)
			return (char)(mStream.ReadUInt8() & 0x7f);
		TinmanException.ReportUnknownItem("Image_File_Reader_Tiff_Ifd.ReadAsciiInternal", "FieldType", mType);
		return '\0';
	}

	private double ReadFieldValueAsNumber()
	{
		switch (mType)
		{
			case 5: // Rational
				// Rationals divide numerator by denominator in double arithmetic, so a zero
				// denominator gives infinity or NaN rather than an exception.
				return (double)mStream.ReadUInt32() / (double)mStream.ReadUInt32();
			case 10: // SRational
				return (double)mStream.ReadInt32() / (double)mStream.ReadInt32();
			case 11: // Float
				return mStream.ReadSingle();
			case 12: // Double
				return mStream.ReadDouble();
			default:
				return ReadFieldValueAsInteger();
		}
	}

	private long ReadFieldValueAsInteger()
	{
		switch (mType)
		{
			case 1: // Byte
				return mStream.ReadUInt8();
			case 3: // Word
				return mStream.ReadUInt16();
			case 4: // DWord
				return mStream.ReadUInt32();
			case 6: // SByte
				return mStream.ReadInt8();
			case 8: // SWord
				return mStream.ReadInt16();
			case 9: // SDWord
				return mStream.ReadInt32();
			case 16: // Long8
			case 17: // SLong8
			case 18: // Ifd8
				// All three 8-byte types are read as signed 64-bit values, while the smaller
				// unsigned types widen without sign extension.
				return mStream.ReadInt64();
			default:
				TinmanException.ReportUnknownItem("Image_File_Reader_Tiff_Ifd.ReadIntegerInternal", "FieldType", mType);
				return 0;
		}
	}
}
