internal sealed partial class BlockCompressedLayer
{
    /// <summary>Disposes the pool of returned layers; the next rent makes a new, empty pool.</summary>
    internal static void ClearPool() => Pool.Reset();
}
