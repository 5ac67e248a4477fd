/// <summary>Makes normal-map textures from the grey values of a source texture.</summary>
internal static class NormalMapper
{
    /// <summary>The normal map of <paramref name="source"/>, its grey values scaled by <paramref name="height"/>.</summary>
    public static IScopeNode Create(IScopeNode source, double height) => new NormalsTexture(source, height);
}
