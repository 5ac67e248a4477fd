internal static partial class LayerSet
{
    /// <summary>The base-two logarithm of a layer's cell count (a power of two).</summary>
    public static int Log2(int count) => MathUtil.Log2((long)count);
}
