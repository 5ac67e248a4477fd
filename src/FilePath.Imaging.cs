/// <summary>The names the image nodes use for the file of an error context.</summary>
internal sealed partial class FilePath
{
    /// <summary>The file of the context (see FromSource).</summary>
    public static FilePath FromContext(ErrorContext context) => FromSource(context);

    public static FilePath Of(ErrorContext context) => FromSource(context);

    /// <summary>The first of two files that is known (see Coalesce).</summary>
    public static FilePath Merge(FilePath first, FilePath second) => Coalesce(first, second);

    /// <summary>The path without its suffix after the last marker (see RemoveExtension).</summary>
    public FilePath WithoutSuffix(char marker) => RemoveExtension(marker);

    /// <summary>The path with the marker and suffix appended, such as ".pxb".</summary>
    public FilePath AppendSuffix(char marker, string suffix) => AppendText(marker + suffix);
}
