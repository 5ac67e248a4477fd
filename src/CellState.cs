/*
 * Pairs a MeshJob key with one index per slot and the flushable nodes those indices refer to.
 * TileTreeBuilder creates one for each group of cell edges it emits, and all of them share one
 * Nodes array.
 */
using System;
using System.Runtime.CompilerServices;

[Tag]
[Flag]
[Inline]
internal partial struct CellState : IOrderedSink<CellState>, IOrderedValue<CellState>, IComparable<CellState>, IEquatable<CellState>
{
    public readonly MeshJob Key;

    public readonly int[] Indices;

    public readonly IFlushable[] Nodes;

    public static readonly CellState Empty;

    public bool IsFull
    {
        get
        {
            if (this.Mask == 0)
            {
                return true;
            }
            if (this.Face == Orientation.None)
            {
                return true;
            }
            bool full = true;
            // Every node is checked with no early exit, so Indices must be at least as long as
            // Nodes. A Mask of zero or a Face of None returns true before this loop runs.
            for (int i = 0; i < this.Nodes.Length; i++)
            {
                full &= this.Nodes[i].Contains(this.Indices[i]);
            }
            return full;
        }
    }

    public CellState(IFlushable[] nodes, int[] indices, MeshJob key)
    {
        this.Nodes = nodes;
        this.Indices = indices;
        this.Key = key;
    }

    static CellState()
    {
    }
}
