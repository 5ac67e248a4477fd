/// <summary>
/// What a terrain view draws behind the terrain, and whether it treats the terrain as a globe.
/// </summary>
internal sealed class SkySettings
{
    public ResultMode Mode;

    /// <summary>
    /// The solid fill; zero skips it.
    /// </summary>
    public long ClearColor;

    public IComparableKey BackgroundImage;

    public long BackgroundImageTint = -1L;

    public AffineMatrix BackgroundImageTransform = AffineMatrix.Identity;

    public bool ShowEnvironment;

    public long EnvironmentTint = -1L;

    public AffineMatrix EnvironmentTransform = AffineMatrix.Identity;
}
