using System;

internal sealed partial class TileStateTable
{
    /// <summary>Another reference to the table; each reference is disposed on its own.</summary>
    public new TileStateTable Acquire() => (TileStateTable)base.Acquire();
}
