/// <summary>
/// Picks a concrete scene data format for a stream by its extension. Starting from its own
/// FirstChild and following each format's FirstChild, it tries every format whose MatchesExtension
/// accepts the normalized suffix and returns the first successful Read. A ParseException is logged
/// as a warning and the next format is tried, while other exceptions propagate. If nothing
/// succeeds, a format-not-found error is thrown.
/// </summary>
internal sealed class AutomaticFormat : SceneDataFormat
{
    public override IDocumentNode2 Read(IFlagged stream, Severity usage = default, DocumentFlags options = DocumentFlags.All)
    {
        FilePath access = stream.Path;
        string extension = StringUtil.Normalize(access.GetSuffix('.'));
        bool reading = PathExtensions.IsFile(access);

        for (var next = (SceneDataFormat)FirstChild; next != null; next = (SceneDataFormat)next.FirstChild)
        {
            if (!next.MatchesExtension(extension, reading))
                continue;

            try
            {
                return next.Read(stream, usage, options);
            }
            catch (ParseException exception)
            {
                if (global::Logger.IsEnabled(Logger))
                    global::Logger.Warning(Logger, exception);
            }
        }

        throw FileNode.FormatNotFound("SceneDataFormat_Any.Dataset", access, "Any", reading, extension);
    }

    internal AutomaticFormat() : base("Any", "Automatic scene data format", null, true) { }

    public static readonly LogChannel Logger = LogFactory.GetChannel("Tinman.Engine.Scenes.Data.SceneDataFormat_Any");
}
