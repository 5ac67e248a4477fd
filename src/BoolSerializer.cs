/*
 * Provides fixed-width IKeyComparer serializers for bool and the primitive number types, each
 * passing straight to the matching BinaryStream call. Size is the byte count every value occupies,
 * and BlockMap uses it to work out node capacity.
 */
#pragma warning disable 1591

internal sealed class BoolSerializer : IKeyComparer<bool>
{
	public int Size {
		get {return 1;}
	}

	public bool Read(BinaryStream stream)
	{
		// Any non-zero byte reads as true, so both 1 and the -1 written below decode the same way.
		return stream.ReadSByte() != 0;
	}

	public void Write(BinaryStream stream, bool value)
	{
		// True is written as -1, which has every bit of the byte set.
		stream.WriteByte((sbyte)(value ? -1 : 0));
	}
}

internal sealed class FloatSerializer : IKeyComparer<float>
{
	public int Size {get {return 4;}}
	public float Read(BinaryStream stream)  {return stream.ReadSingle();}
	public void Write(BinaryStream stream, float value)  {stream.WriteSingle(value);}
}

internal sealed class DoubleSerializer : IKeyComparer<double>
{
	public int Size {get {return 8;}}
	public double Read(BinaryStream stream)  {return stream.ReadDouble();}
	public void Write(BinaryStream stream, double value)  {stream.WriteDouble(value);}
}

internal sealed class ShortSerializer : IKeyComparer<short>
{
	public int Size {get {return 2;}}
	public short Read(BinaryStream stream)  {return stream.ReadInt16();}
	public void Write(BinaryStream stream, short value)  {stream.WriteInt16(value);}
}

internal sealed class IntSerializer : IKeyComparer<int>
{
	public int Size {get {return 4;}}
	public int Read(BinaryStream stream)  {return stream.ReadInt32();}
	public void Write(BinaryStream stream, int value)  {stream.WriteInt32(value);}
}

internal sealed class LongSerializer : IKeyComparer<long>
{
	public int Size {get {return 8;}}
	public long Read(BinaryStream stream)  {return stream.ReadInt64();}
	public void Write(BinaryStream stream, long value)  {stream.WriteInt64(value);}
}

internal sealed class SByteSerializer : IKeyComparer<sbyte>
{
	public int Size {get {return 1;}}
	public sbyte Read(BinaryStream stream)  {return stream.ReadSByte();}
	public void Write(BinaryStream stream, sbyte value)  {stream.WriteByte(value);}
}
