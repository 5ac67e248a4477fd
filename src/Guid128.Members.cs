using System;
using System.Globalization;

internal partial struct Guid128
{
    public static readonly ISerializer<Guid128> Serializer = new Guid128Serializer();

    /// <summary>A fresh random identifier.</summary>
    public static Guid128 NewGuid()
    {
        byte[] bytes = Guid.NewGuid().ToByteArray();
        return new Guid128(BitConverter.ToInt64(bytes, 0), BitConverter.ToInt64(bytes, 8));
    }

    /// <summary>Orders as the hex text of <see cref="ToString"/> does: high half first, each unsigned.</summary>
    public int CompareTo(Guid128 other)
    {
        int result = ((ulong)High).CompareTo((ulong)other.High);
        return result != 0 ? result : ((ulong)Low).CompareTo((ulong)other.Low);
    }

    /// <summary>Called at shutdown; identifiers come from <see cref="Guid.NewGuid"/>, so no state is cached.</summary>
    public static void ResetCache()
    {
    }

    /// <summary>Reads the 32 hex digits that <see cref="ToString"/> writes (high half first); dashes and braces, as in module ids, are skipped.</summary>
    public static Guid128 Parse(string text)
    {
        text = text.Replace("-", "").Trim('{', '}');
        return new Guid128(long.Parse(text.Substring(0, 16), NumberStyles.HexNumber), long.Parse(text.Substring(16, 16), NumberStyles.HexNumber));
    }

    private sealed class Guid128Serializer : ISerializer<Guid128>
    {
        public Guid128 Read(BinaryStream2 stream)
        {
            long high = stream.ReadInt64();
            return new Guid128(high, stream.ReadInt64());
        }

        public void Write(BinaryStream2 stream, Guid128 value)
        {
            stream.WriteInt64(value.High);
            stream.WriteInt64(value.Low);
        }
    }
}
