/// <summary>The shadow of components drawn without one.</summary>
internal partial struct ShadowSpec
{
    public static readonly ShadowSpec None = default(ShadowSpec);
}
