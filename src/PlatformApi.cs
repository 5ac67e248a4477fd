/// <summary>The log channel of the platform layer.</summary>
internal static class PlatformApi
{
    public static readonly LogChannel Api = LogFactory.Create("Tinman.Engine.API.Platform");
}
