/*
 * Appends each log message to `filePath` as one line and retries when the file is held by another
 * process. Write normalizes and trims the message, then encodes it into a buffer sized for the
 * text plus its line ending. It then makes up to five attempts to open the file and append at its
 * end, sleeping 50 ms after each sharing violation. ArchiveIoException is swallowed, so a failed
 * write does not reach the caller. Two targets count as the same file when their paths are equal.
 */
using System;

/// <summary>
/// A log target that appends lines to a file and retries while the file is locked.
/// </summary>
internal sealed partial class LockRetryFileTarget : LogTargetBase
{
    #region Operations

    #region IsSameFile
    /// <summary>
    /// Determines whether the specified key refers to the same file.
    /// </summary>
    public override bool IsSameFile(FileKey key)
    {
        LockRetryFileTarget other;

        // Keys that are not of this target type never match.
        if ((other = key as LockRetryFileTarget) == null)
        {
            return false;
        }

        return filePath.Equals(other.filePath);
    }
    #endregion // IsSameFile

    #endregion // Operations

    #region Base overrides
    #region Properties

    #region MaxAttempts
    /// <summary>
    /// Gets the maximum number of attempts.
    /// </summary>
    protected override int MaxAttempts => maxAttempts;
    #endregion // MaxAttempts

    #endregion // Properties

    #region Methods

    #region Write
    /// <summary>
    /// Appends the specified message as a line to the file.
    /// </summary>
    protected override void Write(
        string message,
        LogVerbosity verbosity)
    {
        try
        {
            var line = CharCategories.Normalize(message, FormatOptions.Default).Trim();

            ByteBuffer buffer;

            int length = EncodedText.ByteCount(line);

            // The capacity is the encoded length plus 2 for CRLF or plus 1 for CR or LF; for
            // example, a 10-byte line with CRLF needs 12 bytes.
            buffer = ByteBuffer.Allocate(
                length +
                (lineEnding == FormatOptions.CrLf ? 2 : 1));

            try
            {
                buffer = EncodedText.Encode(line, buffer);

                // The window starts right after the encoded text, so the line-ending bytes are
                // placed after it.
                buffer.SetWindow(
                    length,
                    buffer.Capacity - length);

                if (lineEnding == FormatOptions.CrLf)
                {
                    buffer.PutByte(13);
                }

                // CR writes byte 13, and LF or the second half of CRLF writes byte 10.
                buffer.PutByte((sbyte)(lineEnding == FormatOptions.Cr ? 13 : 10));

                buffer.Flip();

                // There are five attempts; each sharing violation waits 50 ms, and if all five
                // fail the message is dropped without an error.
                for (var i = 0; i < 5; i++)
                {
                    {
                        FileHandle file;

                        try
                        {
                            file = PathExtensions.CreateFile(
                                filePath,
                                FileFlags.Update);
                        }
                        catch (ArchiveIoException error) when (error.ErrorKind == FileErrorCode.SharingViolation)
                        {
                            Job.Sleep(50);
                            continue;
                        }

                        using (file)
                        {
                            // Writing at the current file length appends the line to the end of
                            // the file.
                            file.WriteAt(
                                file.GetLength(),
                                buffer,
                                -1,
                                -1);
                            break;
                        }
                    }
                }
            }
            finally
            {
                // The buffer is disposed whether or not the write succeeded.
                buffer.Dispose();
            }
        }
        catch (ArchiveIoException)
        {
        }
    }
    #endregion // Write

    #endregion // Methods

    #endregion // Base overrides
}
