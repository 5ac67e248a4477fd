/// <summary>
/// Reading helpers for text streams.
/// </summary>
internal static class TextStreamExtensions
{
    /// <summary>
    /// The text from the stream's position to its end.
    /// </summary>
    public static string ToBuffer(this Base85Encoding stream) => stream.ReadToEnd();
}
