internal sealed partial class LightingState
{
    /// <summary>The environment texture (EnvironmentTexture).</summary>
    public IRasterNode Texture
    {
        get { return EnvironmentTexture; }
        set { EnvironmentTexture = value; }
    }
}
