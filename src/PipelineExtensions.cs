/// <summary>
/// Wraps a session and file path in a new ModelExporter.
/// </summary>
internal static class PipelineExtensions
{
	[Configure]
	[Releases]
	public static Drawing ToPipeline(this IDisposableSession session, FilePath path)
	{
		return new ModelExporter(session, path);
	}
}
