/*
 * Provides two 16-byte serializers for Extent, both storing length and then start as Int64s. The
 * first keys extents by start and carries IsPositive in the sign of the length. The second orders
 * whole extents by length, then by start.
 */
#pragma warning disable 1591

internal sealed class PairKeySerializer : IEntrySerializer<long, Extent>, IKeyComparer<Extent>
{
	public int Size {get {return 16;}}

	public int Compare(long key, Extent value)
		{return ArrayUtil.Compare(key, value.Start);}

	public Extent Read(BinaryStream stream)
	{
		long length = stream.ReadInt64();
		long start = stream.ReadInt64();
		bool positive;
		// A negative stored length marks a non-positive extent: -10 reads as length 10 with
		// IsPositive false, and a stored 0 always reads as positive.
		if(length<0) {
			positive=false;
			length=-length;
		}
		else  positive=true;
		return new Extent(start, length, positive);
	}

	public long GetKey(Extent value)  {return value.Start;}

	public void Write(BinaryStream stream, Extent value)
	{
		long length = value.Length;
		if(!value.IsPositive)  length=-length;
		stream.WriteInt64(length);
		stream.WriteInt64(value.Start);
	}
}

internal sealed class PairSerializer : IEntrySerializer<Extent, Extent>, IKeyComparer<Extent>
{
	public int Size {get {return 16;}}

	public int Compare(Extent left, Extent right)
	{
		int result;
		if((result=ArrayUtil.Compare(left.Length, right.Length))!=0) return result;
		return ArrayUtil.Compare(left.Start, right.Start);
	}

	public Extent Read(BinaryStream stream)
	{
		long length = stream.ReadInt64();
		// The sign is not encoded here, so every extent read back is positive.
		return new Extent(stream.ReadInt64(), length, true);
	}

	public Extent GetKey(Extent value)  {return value;}

	public void Write(BinaryStream stream, Extent value)
	{
		stream.WriteInt64(value.Length);
		stream.WriteInt64(value.Start);
	}
}
