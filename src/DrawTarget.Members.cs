internal abstract partial class DrawTarget
{
    Vector2f ISessionHandle.Extent => Dimensions;

    /// <summary>A target names its clip region in errors.</summary>
    FilePath ErrorContext.ajng => ClipRegion;
}
