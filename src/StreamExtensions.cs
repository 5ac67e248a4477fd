/// <summary>
/// Extension helpers for reading byte streams.
/// </summary>
internal static class StreamExtensions
{
/// <summary>
/// Reads from <paramref name="reader"/> into <paramref name="buffer"/> until it is full or no more data is available.
/// </summary>
/// <returns>The number of bytes read.</returns>
public static int ReadAllEntries(this ByteReader reader, ByteBuffer buffer)
{
int total = 0;
// Stops on a full buffer or on a read that returns 0. A short stream gives a total below the
// buffer's capacity instead of an error.
while (buffer.HasRemaining) { int n = reader.ReadInto(buffer); if (n == 0) break; total += n; }
return total;
}

}
