using System;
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
}
