/// <summary>The log channel of the native platform bindings.</summary>
internal static class NativeApi
{
    public static readonly LogChannel Api = LogFactory.Create("Tinman.Engine.API.Native");
}
