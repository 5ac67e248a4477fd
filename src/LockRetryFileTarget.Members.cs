using System;

internal sealed partial class LockRetryFileTarget
{
    private readonly FilePath filePath;
    private readonly FormatOptions lineEnding;
    private readonly int maxAttempts;

    /// <summary>
    /// A target appending to the file at filePath; lineEnding is FormatOptions.CrLf, Cr, or
    /// anything else for LF.
    /// </summary>
    internal LockRetryFileTarget(FilePath filePath, FormatOptions lineEnding, int maxAttempts = 5)
    {
        this.filePath = filePath;
        this.lineEnding = lineEnding;
        this.maxAttempts = maxAttempts;
    }

    /// <summary>
    /// Log lines are written as UTF-8.
    /// </summary>
    private static class EncodedText
    {
        public static int ByteCount(string text)
        {
            return TextEncoding.Utf8.GetByteCount(text);
        }

        public static ByteBuffer Encode(string text, ByteBuffer buffer)
        {
            return TextEncoding.Utf8.GetBytes(text, buffer);
        }
    }
}
