/*
 * Walks the cell tree from each face root and turns per-slot ranks into CellState entries grouped
 * by cell edge. For each cell, every slot's sink gives a rank and a Select2 bitmask of the edges
 * that rank covers. Those ranks are pushed down to the four children. Edges whose children did not
 * finish are emitted, merged wherever they agree on every slot. int[] buffers come from a pool of
 * at most 512 arrays and are filled with -1 when rented. An array stored in an emitted CellState
 * belongs to that entry until Reset returns it. SetSlot configures the sinks, and ValidateState
 * builds flushables if needed before walking.
 */
using System.Linq;
using System.Runtime.CompilerServices;

internal sealed class TileTreeBuilder<TValue> : BatchedElementBase<CellState> where TValue : struct, IOrderedSink<TValue>
{
    private readonly IBatchSink<TValue>[] slots;

    /// <summary>
    /// Shared by every CellState built after it. SetSlot replaces it with null instead of editing
    /// it, so earlier entries keep their array.
    /// </summary>
    private IFlushable[] flushables;

    private readonly int slotCount;

    private readonly TValue[] defaults;

    private readonly IDeque<int[]> arrayPool;

    public TileTreeBuilder(int slotCount)
    {
        this.slotCount = slotCount;
        this.arrayPool = new Deque<int[]>(512);
        this.slots = new IBatchSink<TValue>[slotCount];
        this.defaults = new TValue[slotCount];
    }

    public override void Reset()
    {
        // Hands each stored entry's Indices back to the pool before the base class drops the
        // entries.
        for (int i = 0; i < this.Count; i++)
        {
            CellState state = this.ValueAt(i);
            this.ReturnArray(state.Indices);
        }
        base.Reset();
    }

    public TileTreeBuilder<TValue> SetSlot(int index, IBatchSink<TValue> sink, TValue value = default(TValue))
    {
        // Reassigning the same sink does nothing. A different sink discards all entries, so no
        // entry stays ranked by the old sink.
        if (this.slots[index] == sink)
        {
            return this;
        }
        this.Reset();
        this.slots[index] = sink;
        this.flushables = null;
        this.defaults[index] = value;
        return this;
    }

    /// <summary>
    /// Quad slots carry no ranks, so -2 slots are ignored here.
    /// </summary>
    public override void Move(int cell, int edge)
    {
    }

    public override void Select(int cell)
    {
        // Select starts one face's recursion; ProcessNode takes the node over and releases it.
        this.ProcessNode(this.CreateNode(cell));
    }

    protected override void ValidateState()
    {
        if (this.flushables == null)
        {
            this.flushables = new IFlushable[this.slots.Length];
            for (int i = 0; i < this.slots.Length; i++)
            {
                this.flushables[i] = this.slots[i];
            }
        }
        this.Apply(Orientation.All);
    }

    private int[] RentArray()
    {
        int[] array;
        if (this.arrayPool.Length == 0)
        {
            array = new int[this.slotCount];
        }
        else
        {
            array = this.arrayPool.RemoveFirst();
        }
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = -1;
        }
        return array;
    }

    private void ReturnArray(int[] array)
    {
        // Once the pool holds 512 arrays, further returned arrays are dropped for the garbage
        // collector.
        if (this.arrayPool.Length >= 512)
        {
            return;
        }
        this.arrayPool.AddLast(array);
    }

    private TileNode CreateNode(int cell)
    {
        int[] edgeA = this.RentArray();
        int[] edgeB = this.RentArray();
        int[] edgeC = this.RentArray();
        int[] edgeD = this.RentArray();
        for (int i = 0; i < this.slotCount; i++)
        {
            edgeA[i] = (edgeB[i] = (edgeC[i] = (edgeD[i] = -1)));
        }
        return new TileNode(cell, edgeA, edgeB, edgeC, edgeD);
    }

    private void ReleaseNode(TileNode node)
    {
        this.ReturnArray(node.EdgeA);
        this.ReturnArray(node.EdgeB);
        this.ReturnArray(node.EdgeC);
        this.ReturnArray(node.EdgeD);
    }

    private bool ProcessNode(TileNode node)
    {
        // A cell with no flag set emits nothing and returns false. That leaves its parent's edge
        // unfinished, so the parent covers it.
        if (!this.chunkData.HasAnyFlag(node.Cell))
        {
            this.ReleaseNode(node);
            return false;
        }
        for (int i = 0; i < this.slotCount; i++)
        {
            int rank;
            // A negative rank means the sink does not cover this cell. Otherwise Select2 bits 1,
            // 2, 4 and 8 map to EdgeA through EdgeD.
            if ((rank = this.slots[i].Rank(node.Cell)) >= 0)
            {
                int edges = this.slots[i].Select2(rank);
                if ((edges & 1) != 0)
                {
                    node.EdgeA[i] = rank;
                }
                if ((edges & 2) != 0)
                {
                    node.EdgeB[i] = rank;
                }
                if ((edges & 4) != 0)
                {
                    node.EdgeC[i] = rank;
                }
                if ((edges & 8) != 0)
                {
                    node.EdgeD[i] = rank;
                }
            }
        }
        int completed = 0;
        for (int j = 0; j < 4; j++)
        {
            int neighbor;
            if ((neighbor = this.chunkData.FindNeighbor(node.Cell, j)) >= 0)
            {
                TileNode child = this.CreateNode(neighbor);
                for (int k = 0; k < this.slotCount; k++)
                {
                    int value;
                    // Only known ranks are pushed down. The parent's value for edge j becomes the
                    // child's value on all four of its edges, and the child's own ranks may
                    // overwrite it.
                    if ((value = node.GetArray(j)[k]) >= 0)
                    {
                        child.EdgeA[k] = (child.EdgeB[k] = (child.EdgeC[k] = (child.EdgeD[k] = value)));
                    }
                }
                if (this.ProcessNode(child))
                {
                    completed |= 1 << j;
                }
            }
        }
        // All four children finished, so this cell needs no entry of its own.
        if (completed == 15)
        {
            this.ReleaseNode(node);
            return true;
        }
        // The set bits now mark the edges still uncovered: slots with no child, quad slots, and
        // children that returned false.
        completed ^= 15;
        int[] indices = this.RentArray();
        // Masks are tried from 15 downward, so larger groups of uncovered edges win. Example:
        // uncovered edges 1 and 2 (mask 6) become one entry when EdgeB and EdgeC agree on every
        // slot; otherwise masks 4 and 2 are tried separately.
        for (int mask = 15; mask > 0; mask--)
        {
            if ((mask & completed) == mask)
            {
                bool uniform = true;
                bool any = false;
                for (int m = 0; m < this.slotCount; m++)
                {
                    if ((indices[m] = node.GetValue(m, mask)) == -2147483648)
                    {
                        uniform = false;
                        break;
                    }
                    if (indices[m] >= 0)
                    {
                        any = true;
                    }
                }
                // An entry needs every slot to agree across the mask and at least one slot with a
                // rank. The indices array passes to the CellState, so a fresh one is rented.
                if (uniform && any)
                {
                    this.Add(new CellState(this.flushables, indices, new MeshJob(node.Cell, mask, this.currentEdge)));
                    completed ^= mask;
                    indices = this.RentArray();
                }
            }
        }
        // Returns true even when nothing was emitted, so the parent counts this edge as finished.
        this.ReturnArray(indices);
        this.ReleaseNode(node);
        return true;
    }
}
