/// <summary>Exceptions for files whose content cannot be read (image and raster readers).</summary>
internal static partial class ErrorFactory
{
    /// <summary>The file of <paramref name="context"/> is not valid <paramref name="format"/> data.</summary>
    public static ArchiveIoException InvalidFormat(string operation, string format, ErrorContext context, string detail) =>
        ArchiveIoException.ForInvalidFile(operation, FilePath.FromSource(context), format, detail);

    public static ArchiveIoException InvalidData(string operation, string format, ErrorContext context, string detail) =>
        ArchiveIoException.ForInvalidFile(operation, FilePath.FromSource(context), format, detail);
}
