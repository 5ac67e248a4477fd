using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// Array helpers, the stock hash/equality/order functions for primitive keys, and the variable
/// length integer code: zig-zag signed values in groups of 7 bits, low group first, the high bit
/// of each byte set when another byte follows.
/// </summary>
internal static class ArrayUtil
{
    #region Hash, equality and order functions

    public static int IntHash(int value) => value;
    public static int IntHasher(int value) => value;
    public static int HashInt32(int value) => value;
    public static bool IntEquals(int left, int right) => left == right;
    public static bool IntEquality(int left, int right) => left == right;
    public static bool EqualsInt32(int left, int right) => left == right;
    public static int IntComparer(int left, int right) => left.CompareTo(right);
    public static int IntCompare(int left, int right) => left.CompareTo(right);

    public static int LongHash(long value) => (int)(value ^ (value >> 32));
    public static int LongHasher(long value) => LongHash(value);
    public static int HashLong(long value) => LongHash(value);
    public static bool LongEquals(long left, long right) => left == right;
    public static bool LongEquality(long left, long right) => left == right;
    public static bool EqualsLong(long left, long right) => left == right;
    public static int LongComparer(long left, long right) => left.CompareTo(right);
    public static int LongComparison(long left, long right) => left.CompareTo(right);

    public static int CharHash(char value) => value;
    public static int CharHasher(char value) => value;
    public static bool CharEquals(char left, char right) => left == right;
    public static bool CharEqualityComparer(char left, char right) => left == right;
    public static int CharComparer(char left, char right) => left.CompareTo(right);

    public static int DoubleHash(double value) => value.GetHashCode();
    public static bool DoubleEquals(double left, double right) => left.Equals(right);
    public static int DoubleComparer(double left, double right) => left.CompareTo(right);
    public static int DoubleOrder(double left, double right) => left.CompareTo(right);
    public static int CompareDoubles(double left, double right) => left.CompareTo(right);
    public static int FloatComparer(float left, float right) => left.CompareTo(right);

    public static int Compare<T>(T left, T right) => Comparer<T>.Default.Compare(left, right);

    /// <summary>The sign of end - start: 1 forward, -1 backward, 0 for none.</summary>
    public static double Direction(double start, double end) => Math.Sign(end - start);

    #endregion

    #region Arrays

    public static bool AreEqual<T>(T[] left, T[] right)
    {
        if (ReferenceEquals(left, right))
        {
            return true;
        }
        if (left == null || right == null || left.Length != right.Length)
        {
            return false;
        }
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        for (int i = 0; i < left.Length; i++)
        {
            if (!comparer.Equals(left[i], right[i]))
            {
                return false;
            }
        }
        return true;
    }

    public static bool SequenceEqual<T>(T[] left, T[] right) => AreEqual(left, right);

    public static void Copy<T>(T[] source, int sourceIndex, T[] target, int targetIndex, int count) =>
        Array.Copy(source, sourceIndex, target, targetIndex, count);

    public static void Clear<T>(T[] array, int index, int count) => Array.Clear(array, index, count);

    /// <summary>Sets the first count slots to value; a negative count fills the whole array.</summary>
    public static void Fill<T>(T[] array, T value, int count)
    {
        Array.Fill(array, value, 0, count < 0 ? array.Length : count);
    }

    /// <summary>Bytes held by the items of an array; 0 for null.</summary>
    public static long SizeOf<T>(T[] array) => array == null ? 0L : (long)array.Length * Unsafe.SizeOf<T>();

    /// <summary>Bytes held by the buffers of an object that is a buffer view; 0 for any other.</summary>
    public static long SizeOf(object item) => item is IBufferView view ? view.ByteSize : 0L;

    public static long ByteSize(IBufferView view) => SizeOf(view);

    public static long GetByteCount(IBufferView view) => SizeOf(view);

    public static long GetMemorySize(IBufferView view) => SizeOf(view);

    /// <summary>Sets the first count items to value; a negative count sets them all.</summary>
    public static void Fill(short[] array, short value, int count) => Array.Fill(array, value, 0, count < 0 ? array.Length : count);

    /// <summary>
    /// The capacity after growing current by numerator/denominator, at least required and at most
    /// int.MaxValue.
    /// </summary>
    public static int Grow(long current, long required, int numerator, int denominator)
    {
        long grown = current * numerator / denominator;
        return (int)Math.Min(int.MaxValue, Math.Max(grown, required));
    }

    public static int GrowCapacity(long current, long required, int numerator, int denominator) =>
        Grow(current, required, numerator, denominator);

    public static int UpsizeArraySize(long current, long required, int numerator, int denominator) =>
        Grow(current, required, numerator, denominator);

    /// <summary>
    /// The indexes of the values in ascending order of value, packed two bits each, the index of
    /// the smallest in the lowest bits.
    /// </summary>
    public static int SortOrder(double d0, double d1, double d2, double d3) => PackOrder(2, d0, d1, d2, d3);

    /// <summary>As above for eight values, three bits each.</summary>
    public static int SortOrder(double d0, double d1, double d2, double d3, double d4, double d5, double d6, double d7) =>
        PackOrder(3, d0, d1, d2, d3, d4, d5, d6, d7);

    public static int SortIndices(double d0, double d1, double d2, double d3) => PackOrder(2, d0, d1, d2, d3);

    private static int PackOrder(int bits, params double[] values)
    {
        var indexes = new int[values.Length];
        for (int i = 0; i < indexes.Length; i++)
        {
            indexes[i] = i;
        }
        // A stable insertion sort keeps equal values in argument order.
        for (int i = 1; i < indexes.Length; i++)
        {
            int index = indexes[i];
            int j = i - 1;
            while (j >= 0 && values[indexes[j]] > values[index])
            {
                indexes[j + 1] = indexes[j];
                j--;
            }
            indexes[j + 1] = index;
        }
        int order = 0;
        for (int i = 0; i < indexes.Length; i++)
        {
            order |= indexes[i] << (i * bits);
        }
        return order;
    }

    public static void DisposeObject(object value)
    {
        IDisposable disposable;
        if ((disposable = value as IDisposable) != null)
        {
            disposable.Dispose();
        }
    }

    /// <summary>True for a non-null object that is still usable (an active resource, or any other object).</summary>
    public static bool IsUsable(object value)
    {
        IDisposableResource resource;
        if ((resource = value as IDisposableResource) != null)
        {
            return resource.State == DisposeState.Active;
        }
        return value != null;
    }

    #endregion

    #region Variable length integers

    private static ulong ZigZag(long value) => (ulong)((value << 1) ^ (value >> 63));

    private static long UnZigZag(ulong value) => (long)(value >> 1) ^ -(long)(value & 1);

    public static int VarLongSize(long value)
    {
        ulong bits = ZigZag(value);
        int size = 1;
        while ((bits >>= 7) != 0)
        {
            size++;
        }
        return size;
    }

    public static int VarIntSize(long value) => VarLongSize(value);

    public static void WriteVarLong(ISerializableStream stream, long value)
    {
        ulong bits = ZigZag(value);
        while (bits >= 0x80)
        {
            stream.WriteByte((sbyte)(byte)(bits | 0x80));
            bits >>= 7;
        }
        stream.WriteByte((sbyte)(byte)bits);
    }

    public static void WriteVarLong(ByteBuffer buffer, long value)
    {
        ulong bits = ZigZag(value);
        while (bits >= 0x80)
        {
            buffer.PutByte((sbyte)(byte)(bits | 0x80));
            bits >>= 7;
        }
        buffer.PutByte((sbyte)(byte)bits);
    }

    public static void WriteVarLong(BinaryStream2 stream, long value)
    {
        ulong bits = ZigZag(value);
        while (bits >= 0x80)
        {
            stream.WriteSByte((sbyte)(byte)(bits | 0x80));
            bits >>= 7;
        }
        stream.WriteSByte((sbyte)(byte)bits);
    }

    public static long ReadVarLong(ByteReader reader)
    {
        ulong bits = 0;
        for (int shift = 0; ; shift += 7)
        {
            int b = reader.ReadByte();
            if (b < 0)
            {
                throw ArchiveIoException.ForFileError("ArrayUtil.ReadVarLong", "Unexpected end of stream.");
            }
            bits |= (ulong)(b & 0x7F) << shift;
            if ((b & 0x80) == 0 || shift >= 63)
            {
                return UnZigZag(bits);
            }
        }
    }

    public static long ReadVarLong(ByteBuffer buffer)
    {
        ulong bits = 0;
        for (int shift = 0; ; shift += 7)
        {
            int b = (byte)buffer.ReadByte();
            bits |= (ulong)(b & 0x7F) << shift;
            if ((b & 0x80) == 0 || shift >= 63)
            {
                return UnZigZag(bits);
            }
        }
    }

    public static long ReadVarLong(BinaryStream2 stream)
    {
        ulong bits = 0;
        for (int shift = 0; ; shift += 7)
        {
            int b = (byte)stream.ReadSByte();
            bits |= (ulong)(b & 0x7F) << shift;
            if ((b & 0x80) == 0 || shift >= 63)
            {
                return UnZigZag(bits);
            }
        }
    }

    public static void WriteVarInt(ISerializableStream stream, long value) => WriteVarLong(stream, value);
    public static void WriteVarInt(ByteBuffer buffer, long value) => WriteVarLong(buffer, value);
    public static void WriteVarInt64(ISerializableStream stream, long value) => WriteVarLong(stream, value);
    public static void WritePacked(ISerializableStream stream, long value) => WriteVarLong(stream, value);
    public static void WriteLength(ISerializableStream stream, long value) => WriteVarLong(stream, value);
    public static void WriteLength(BinaryStream2 stream, long value) => WriteVarLong(stream, value);

    public static long ReadVarInt(ByteReader reader) => ReadVarLong(reader);
    public static long ReadVarInt(ByteBuffer buffer) => ReadVarLong(buffer);
    public static long ReadVarInt64(ByteReader reader) => ReadVarLong(reader);
    public static long ReadPacked(ByteReader reader) => ReadVarLong(reader);
    public static long ReadPackedLong(ByteReader reader) => ReadVarLong(reader);
    public static long ReadLength(ByteReader reader) => ReadVarLong(reader);
    public static long ReadLength(BinaryStream2 stream) => ReadVarLong(stream);

    public static void WriteLong(ISerializableStream stream, long value) => stream.WriteInt64(value);
    public static long ReadLong(ByteReader reader) => reader.ReadInt64();

    #endregion
}
