using System;

internal sealed partial class WriteBuffer
{
    /// <summary>The page table shared by all write buffers; each buffer holds one reference.</summary>
    private static TileStateTable TileStates => tileStates.GetInstance();

    private static readonly SingletonBase<TileStateTable> tileStates = new FactorySingleton<TileStateTable>(new FactoryMethod<TileStateTable>(() => new TileStateTable()));
}
