using System;
using System.IO;
using System.IO.Compression;
using System.Numerics;
using Xunit;

public class StreamsTests
{
    private static BigInteger FromBytes(byte[] bigEndian) => new BigInteger(bigEndian, isUnsigned: true, isBigEndian: true);

    /// <summary>Raises a 79-byte block to 65537 modulo the context's modulus, giving 78 bytes.</summary>
    private static byte[] Transform(int[] limbs, byte[] block)
    {
        sbyte[] output = new sbyte[78];
        new MontgomeryContext(limbs).Transform((sbyte[])(Array)block, output);
        return (byte[])(Array)output;
    }

    private static int[] Limbs(BigInteger modulus, int count)
    {
        byte[] bytes = modulus.ToByteArray(isUnsigned: true, isBigEndian: true);
        byte[] padded = new byte[count * 4];
        Array.Copy(bytes, 0, padded, padded.Length - bytes.Length, bytes.Length);
        int[] limbs = new int[count];
        for (int i = 0; i < count; i++)
            limbs[i] = (padded[4 * i] << 24) | (padded[4 * i + 1] << 16) | (padded[4 * i + 2] << 8) | padded[4 * i + 3];
        return limbs;
    }

    [Fact]
    public void MontgomeryTransformIsModPow65537()
    {
        var random = new Random(7);
        byte[] m = new byte[76];
        random.NextBytes(m);
        m[0] |= 0x80;
        m[75] |= 1;
        BigInteger modulus = FromBytes(m);
        byte[] block = new byte[79];
        random.NextBytes(block);
        block[0] = block[1] = block[2] = block[3] = 0;
        block[4] &= 0x3F;

        byte[] expected = BigInteger.ModPow(FromBytes(block), 65537, modulus).ToByteArray(isUnsigned: true, isBigEndian: true);
        byte[] actual = Transform(Limbs(modulus, 19), block);

        Assert.Equal(FromBytes(expected), FromBytes(actual));
    }

    [Fact]
    public void MontgomeryTransformReducesBaseAboveModulus()
    {
        BigInteger modulus = BigInteger.Pow(2, 600) - 1515;
        byte[] block = new byte[79];
        for (int i = 0; i < block.Length; i++)
            block[i] = (byte)(0xA5 ^ i);

        BigInteger expected = BigInteger.ModPow(FromBytes(block), 65537, modulus);
        Assert.Equal(expected, FromBytes(Transform(Limbs(modulus, 19), block)));
    }

    [Fact]
    public void MontgomeryTransformOfZeroIsZero()
    {
        BigInteger modulus = BigInteger.Pow(2, 521) - 1;
        Assert.Equal(new byte[78], Transform(Limbs(modulus, 19), new byte[79]));
    }
    private static sbyte[] S(params byte[] bytes) => (sbyte[])(Array)bytes;

    private static byte[] U(sbyte[] bytes) => (byte[])(Array)bytes;

    [Fact]
    public void ByteBufferWritesEitherByteOrder()
    {
        ByteBuffer buffer = ByteBuffer.Allocate(16);
        buffer.WriteInt(0x01020304, ByteOrder.BigEndian);
        buffer.WriteLong(-2L, ByteOrder.LittleEndian);
        buffer.WriteShort(0x0A0B, ByteOrder.LittleEndian);
        buffer.Flip();
        Assert.Equal(14, buffer.Remaining);
        Assert.Equal(1, buffer.GetByteAt(0));
        Assert.Equal(-2, buffer.GetByteAt(4));
        Assert.Equal(0x0B, buffer.GetByteAt(12));
        Assert.Equal(0x01020304, buffer.ReadInt(ByteOrder.BigEndian));
        Assert.Equal(-2L, buffer.ReadLong(ByteOrder.LittleEndian));
        Assert.Equal(0x0A0B, buffer.ReadShort(ByteOrder.LittleEndian));
    }

    [Fact]
    public void Base85RoundTripsBytes()
    {
        sbyte[] data = S(0, 1, 2, 250, 255, 77, 9);
        string text = IOUtils.ToBase85(data, 0, data.Length);
        Assert.DoesNotContain(text, c => c < 33 || c > 126);
        Assert.Equal(data, IOUtils.FromBase85(text));
    }

    [Fact]
    public void RangeCoderNeedsUnlockedLicence()
    {
        // The coder's model tables come from the licensed domain; without a key it refuses to run.
        Assert.ThrowsAny<TinmanException>(() => RangeCoder.Compress(ByteBuffer.WrapBytes(new byte[] { 1, 2, 3 }), ByteBuffer.Allocate(64)));
    }

    [Fact]
    public void PredictiveFilterInvertsForward()
    {
        byte[] rows = { 1, 1, 1, 5, 9, 200, 3, 0, 255 };
        ByteBuffer buffer = ByteBuffer.WrapBytes((byte[])rows.Clone());
        PredictiveFilter.FilterForward(buffer, 0, 3, 3);
        Assert.Equal(new sbyte[] { 1, 2, 3 }, new[] { buffer.GetByteAt(0), buffer.GetByteAt(1), buffer.GetByteAt(2) });
        PredictiveFilter.FilterInverse(buffer, 0, 3, 3);
        Assert.Equal(rows, U(buffer.ToArray()));
    }

    [Fact]
    public void Md5DigestMatchesKnownHash()
    {
        IByteStream md5 = BlockProcessorBase.Create().Copy();
        md5.UpdateBytes(S(1, 2, 3), 0, -1);
        md5.UpdateWith(ByteBuffer.WrapBytes(new byte[] { 4, 5 }));
        Assert.Equal("7cfdd07889b3295d6a550914ab35e068", Convert.ToHexString(U(md5.ToByteArray(null, 0))).ToLowerInvariant());
    }

    [Fact]
    public void GzipStreamOpensThroughHeader()
    {
        var raw = new MemoryStream();
        using (var gzip = new GZipStream(raw, CompressionLevel.Optimal, true))
            gzip.Write(System.Text.Encoding.ASCII.GetBytes("hello gzip"));
        MemoryDataStream stream = MemoryDataStream.FromBytes(S(raw.ToArray()));
        stream.Skip(2);
        BinaryStream content = IOUtils.OpenGzip(stream, null);
        Assert.Equal("hello gzip", System.Text.Encoding.ASCII.GetString(U(content.ToBuffer().ToArray())));
        byte[] bad = raw.ToArray();
        bad[2] = 7;
        MemoryDataStream other = MemoryDataStream.FromBytes(S(bad));
        other.Skip(2);
        Assert.ThrowsAny<ArchiveIoException>(() => IOUtils.ReadGzipHeader(other));
    }

    [Fact]
    public void ZipEntriesAreListedAndOpened()
    {
        var raw = new MemoryStream();
        using (var zip = new ZipArchive(raw, ZipArchiveMode.Create, true))
        {
            using (var writer = new StreamWriter(zip.CreateEntry("docs\\a.txt", CompressionLevel.NoCompression).Open()))
                writer.Write("first");
            using (var writer = new StreamWriter(zip.CreateEntry("b.txt", CompressionLevel.Optimal).Open()))
                writer.Write("second entry");
        }
        MemoryDataStream names = MemoryDataStream.FromBytes(S(raw.ToArray()));
        names.Skip(2);
        Assert.Equal(new[] { "docs/a.txt", "b.txt" }, IOUtils.ReadZipEntryNames(names));
        MemoryDataStream archive = MemoryDataStream.FromBytes(S(raw.ToArray()));
        archive.Skip(2);
        BinaryStream entry = IOUtils.OpenZipEntry(archive, "b.txt");
        Assert.Equal("second entry", System.Text.Encoding.ASCII.GetString(U(entry.ToBuffer().ToArray())));
    }
}
