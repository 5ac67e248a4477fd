internal sealed partial class VisualCache
{
    private static readonly LogChannel log;

    /// <summary>The channel that failed loads are reported to.</summary>
    public static LogChannel Log => log;
}
