/// <summary>Base of the viewports: the version of a viewport is that of the slice it follows.</summary>
internal abstract class aah
{
    /// <summary>The version of the followed slice (0 for a viewport that follows none).</summary>
    protected virtual int ajas => 0;

    public int Version => ajas;
}
