using System;
using System.Text;

/// <summary>
/// An object archive over a <see cref="BinaryStream"/>: primitive values in the stream's byte
/// order, length-prefixed arrays and strings (a length of -1 stands for null), and
/// <see cref="ISerializable"/> objects stored as their type name, schema version and encoded state.
/// </summary>
internal sealed partial class BinaryStream2
{
    private readonly BinaryStream stream;

    public BinaryStream2(BinaryStream stream)
    {
        this.stream = stream;
    }

    /// <summary>The underlying byte stream.</summary>
    public BinaryStream Stream => stream;

    #region Primitives

    public bool ReadBoolean() => stream.ReadSByte() != 0;
    public void WriteBoolean(bool value) => stream.WriteByte(value ? (sbyte)1 : (sbyte)0);
    public sbyte ReadSByte() => stream.ReadSByte();
    public void WriteSByte(sbyte value) => stream.WriteByte(value);
    public sbyte ReadInt8() => stream.ReadSByte();
    public void WriteInt8(sbyte value) => stream.WriteByte(value);
    public void WriteByte(sbyte value) => stream.WriteByte(value);
    public int ReadUInt8() => stream.ReadUInt8();
    public short ReadInt16() => stream.ReadInt16();
    public void WriteInt16(short value) => stream.WriteInt16(value);
    public int ReadInt32() => stream.ReadInt32();
    public void WriteInt32(int value) => stream.WriteInt32(value);
    public int ReadInt() => stream.ReadInt32();
    public void WriteInt(int value) => stream.WriteInt32(value);
    public long ReadInt64() => stream.ReadInt64();
    public void WriteInt64(long value) => stream.WriteInt64(value);
    public long ReadLong() => stream.ReadInt64();
    public void WriteLong(long value) => stream.WriteInt64(value);
    public float ReadSingle() => stream.ReadSingle();
    public void WriteSingle(float value) => stream.WriteSingle(value);
    public double ReadDouble() => stream.ReadDouble();
    public void WriteDouble(double value) => stream.WriteDouble(value);
    public void ReadAll(ByteBuffer buffer) => stream.ReadAll(buffer);
    public void WriteBuffer(ByteBuffer buffer) => stream.WriteBuffer(buffer);

    /// <summary>A UTF-8 string after its byte count; -1 for null.</summary>
    public string ReadString()
    {
        int length = stream.ReadInt32();
        if (length < 0)
        {
            return null;
        }
        var bytes = new sbyte[length];
        stream.ReadSByteArray(bytes, 0, length);
        return Encoding.UTF8.GetString((byte[])(Array)bytes);
    }

    public void WriteString(string value)
    {
        if (value == null)
        {
            stream.WriteInt32(-1);
            return;
        }
        byte[] bytes = Encoding.UTF8.GetBytes(value);
        stream.WriteInt32(bytes.Length);
        stream.WriteSBytes((sbyte[])(Array)bytes, 0, bytes.Length);
    }

    public int ReadByte() => stream.ReadUInt8();
    public int GetInt() => stream.ReadInt32();
    public void Put(int value) => stream.WriteInt32(value);
    public string GetString() => ReadString();
    public void Put(string value) => WriteString(value);
    public void WriteText(string value) => WriteString(value);

    #endregion

    #region Arrays

    /// <summary>An int array after its count; null writes -1.</summary>
    public void WriteArray(int[] values)
    {
        if (values == null)
        {
            stream.WriteInt32(-1);
            return;
        }
        stream.WriteInt32(values.Length);
        stream.WriteInt32Array(values, 0, values.Length);
    }

    public void ReadInt32Array(int[] values, int offset, int count) => stream.ReadInt32Array(values, offset, count);
    public void WriteInt32Array(int[] values, int offset, int count) => stream.WriteInt32Array(values, offset, count);
    public void ReadInt64Array(long[] values, int offset, int count) => stream.ReadInt64Array(values, offset, count);
    public void WriteInt64Array(long[] values, int offset, int count) => stream.WriteInt64Array(values, offset, count);

    /// <summary>An array of doubles after its count; -1 for null.</summary>
    public double[] ReadDoubleArray()
    {
        int count = stream.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        var values = new double[count];
        stream.ReadDoubles(values, 0, count);
        return values;
    }

    /// <summary>Writes count values from offset after the count; a null array writes -1.</summary>
    public void WriteDoubleArray(double[] values, int offset, int count)
    {
        if (values == null)
        {
            stream.WriteInt32(-1);
            return;
        }
        stream.WriteInt32(count);
        stream.WriteDoubles(values, offset, count);
    }

    public void WriteDoubleArray(double[] values) => WriteDoubleArray(values, 0, values == null ? 0 : values.Length);
    public double[] ReadDoubles() => ReadDoubleArray();
    public void WriteDoubles(double[] values) => WriteDoubleArray(values);

    #endregion

    #region Objects

    /// <summary>
    /// Writes the object's type name (empty for null), the version of its schema, then its state.
    /// </summary>
    public void WriteObject(ISerializable value)
    {
        if (value == null)
        {
            WriteString(string.Empty);
            return;
        }
        int version = SchemaVersion(value.Schema);
        WriteString(value.GetType().FullName);
        stream.WriteInt32(version);
        value.Encode(version, this);
    }

    /// <summary>Reads an object written by WriteObject; null for a null object.</summary>
    public ISerializable ReadObject()
    {
        string name = ReadString();
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        Type type = typeof(BinaryStream2).Assembly.GetType(name);
        if (type == null || !typeof(ISerializable).IsAssignableFrom(type))
        {
            throw ArchiveIoException.FromKind("BinaryStream2.ReadObject", stream.Name, FileErrorCode.UnsupportedData);
        }
        int version = stream.ReadInt32();
        var value = (ISerializable)Activator.CreateInstance(type, true);
        return value.Decode(version, this);
    }

    /// <summary>Reads and discards one object.</summary>
    public ISerializable ReadValue() => ReadObject();

    private static int SchemaVersion(ReadContext schema)
    {
        ComponentFormatBase component;
        return (component = schema as ComponentFormatBase) != null ? component.Version : 0;
    }

    #endregion
}
