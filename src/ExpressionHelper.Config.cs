/// <summary>ExpressionHelper members used by the config language's syntax nodes.</summary>
internal static partial class ExpressionHelper
{
    /// <summary>Resolves each given node; true when every one that is present resolved (every node is asked).</summary>
    public static bool Resolve(ConfigNode a, ConfigNode b = null, ConfigNode c = null) => lsl(a, b, c);
}
