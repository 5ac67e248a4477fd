/// <summary>
/// Holds the shared log channel that engine API code writes to.
/// </summary>
[ApiId("87B923BC-5700-4B35-A941-DEB7EE38E6B8")]
internal static class EngineApi
{
    public static readonly LogChannel Log = LogFactory.Create("Solvedex.Engine.API.DirectX");
}
