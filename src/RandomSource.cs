using System.Security.Cryptography;

/// <summary>
/// Cryptographically strong random numbers, used to fill cipher padding.
/// </summary>
internal sealed class RandomSource
{
    public int NextInt() => RandomNumberGenerator.GetInt32(int.MinValue, int.MaxValue);
}
