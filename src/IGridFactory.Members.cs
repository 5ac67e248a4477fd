/// <summary>The names the resource cache and the buffer arrays call on a device's texture factory.</summary>
internal partial interface IGridFactory
{
    /// <summary>The device memory in bytes; the resource cache budgets half of it.</summary>
    long alma => Total;

    IGridSlice __nb1eff2d308c610b0e37aebe0(SampleLevel[] levels, bool clear) => CreateFrom(levels, clear);
}
