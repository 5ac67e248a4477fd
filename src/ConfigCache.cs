/// <summary>
/// Cached config state cleared at shutdown. Config types keep their own registry
/// (<see cref="ConfigType"/>.ResetRegistry), so nothing else is cached here and
/// <see cref="Reset"/> has nothing to clear.
/// </summary>
internal static class ConfigCache
{
    public static void Reset()
    {
    }
}
