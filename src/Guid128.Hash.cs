using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

internal partial struct Guid128
{
    /// <summary>
    /// The MD5 digest of the strings, each one ended by a zero byte so that ["ab", "c"] and
    /// ["a", "bc"] differ. Null strings hash like empty ones.
    /// </summary>
    public static Guid128 HashStrings(IEnumerable<string> texts)
    {
        using (IncrementalHash md5 = IncrementalHash.CreateHash(HashAlgorithmName.MD5))
        {
            byte[] end = { 0 };
            foreach (string text in texts)
            {
                md5.AppendData(Encoding.UTF8.GetBytes(text ?? string.Empty));
                md5.AppendData(end);
            }
            byte[] hash = md5.GetHashAndReset();
            long high = 0L;
            long low = 0L;
            for (int i = 0; i < 8; i++)
            {
                high = (high << 8) | hash[i];
                low = (low << 8) | hash[i + 8];
            }
            return new Guid128(high, low);
        }
    }
}
