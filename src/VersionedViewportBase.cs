/// <summary>Base of the viewports: the version of a viewport is that of the slice it follows.</summary>
internal abstract class VersionedViewportBase
{
    /// <summary>The version of the followed slice (0 for a viewport that follows none).</summary>
    protected virtual int FollowedSliceVersion => 0;

    public int Version => FollowedSliceVersion;
}
