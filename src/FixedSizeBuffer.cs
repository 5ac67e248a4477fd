/// <summary>
/// A data cache whose pages all have the same cost.
/// </summary>
internal sealed partial class FixedSizeBuffer : DataCache
{
    #region Base overrides
    protected override void ReleaseResources()
    {
        if (storage != null)
        {
            storage.Dispose();
            storage = null;
        }

        base.ReleaseResources();
    }

    /// <summary>
    /// Every page costs the same pageCost, whatever its number.
    /// </summary>
    protected override int ComputePageCost(int page)
    {
        return pageCost;
    }
    #endregion // Base overrides
}
