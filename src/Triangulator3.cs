/*
 * Turns a four-slot child hierarchy (shadowDown, with upward links in shadowUpG and shadowUpA)
 * into index data in one of four forms chosen by mode: triangle strips, triangle lists, packed fan
 * codes, or sector codes. It can also decode any of those forms back into a flat triangle list.
 * Emission is stateful: Begin binds an IndexBuffer2 and its Data array, EmitLeaf and
 * EmitSectorLeaf then append at indexCount, CloseStrip pads a strip, and Finish hands the count
 * and an overflow flag to the buffer and clears the state. The emitters compare against indexLimit
 * only before writing a leaf, not during it. Decode does not use that state: it picks its decoder
 * from the source's Owner, and the sector and packed decoders rebuild triangles by reading the
 * shadow arrays, so they need the same hierarchy the codes were written from.
 */
using System;

internal sealed partial class Triangulator3
{
    /// <summary>
    /// Destination array taken from the bound buffer's Data; every emit path writes into it at
    /// indexCount, and it is null outside a Begin/Finish pair, so emitting without Begin fails on
    /// the first write.
    /// </summary>
    private int[] indices;

    /// <summary>
    /// Soft capacity set by Begin to the array length minus 128. Emitters test indexCount against
    /// it before a leaf's output but not between the writes of that leaf, so the 128 spare entries
    /// are the room those later writes run into. Example: a 1024-entry array gives a limit of 896.
    /// </summary>
    private int indexLimit;

    /// <summary>
    /// Count of entries written so far, which is also the next write position. In strip mode its
    /// parity decides how StartStrip joins strips and whether CloseStrip pads.
    /// </summary>
    private int indexCount;

    /// <summary>
    /// Taken from the target's Enabled flag. When set, StartStrip separates strips with a -1 entry
    /// instead of degenerate joins, and CloseStrip leaves the count as it is.
    /// </summary>
    private bool restartEnabled;

    /// <summary>
    /// Breadth-first work list for EmitSectorCodes. It holds node values scaled by four, as stored
    /// in shadowDown, and is cleared at the start of each call.
    /// </summary>
    private readonly Deque<int> queue;

    /// <summary>
    /// Child table with four slots per node, indexed as node &lt;&lt; 2 | slot. A stored child is
    /// its node index shifted left by two, so an entry can be OR'ed with a slot to reach the
    /// child's own slots, or shifted right by two to get a vertex index. A negative entry marks an
    /// empty slot; shifting it right keeps it negative (-1 &gt;&gt; 2 is -1), which is how the code
    /// tests for absence.
    /// </summary>
    private readonly int[] shadowDown;

    /// <summary>
    /// Per-node vertex that the code uses as the fourth corner of a sector, next to the parent and
    /// the parent's two neighbouring children; GetShadowUpA reads it.
    /// </summary>
    private readonly int[] shadowUpA;

    /// <summary>
    /// Packed upward link per node. Shifting right by 29 yields a slot number that picks two of the
    /// parent's children as neighbour corners. Masking with -1879048193 (~0x70000000) clears bits
    /// 28 to 30 and leaves the parent's node index.
    /// </summary>
    private readonly int[] shadowUpG;

    /// <summary>
    /// Output form taken from the target's Owner at Begin. EmitLeaf and EmitSectorLeaf switch on it
    /// and write nothing for values other than Sector, Strip, List and Packed.
    /// </summary>
    private Quality mode;

    /// <summary>
    /// Buffer bound by Begin. Finish reports the final count to it and then drops the reference.
    /// </summary>
    private IndexBuffer2 buffer;

    /// <summary>
    /// Taken from the target's IsFull flag. It selects the mirrored vertex orders in strips and
    /// lists, and sets bit 8 in sector codes and bit 32 in packed codes, so the decoders also
    /// reverse winding.
    /// </summary>
    private bool flipped;

    /// <summary>
    /// Binds a target and resets the write position. It must be called before EmitLeaf,
    /// EmitSectorLeaf or CloseStrip, because those write into indices and read mode, flipped and
    /// restartEnabled from here.
    /// </summary>
    public void Begin(IndexBuffer2 target)
    {
        buffer = target;
        mode = target.Owner;
        restartEnabled = target.Enabled;
        flipped = target.IsFull;
        indices = target.Data;
        // Example: a Data array of 4096 entries gives indexLimit 3968. A Data array shorter than
        // 128 entries gives a negative limit, so every emit check fails at once.
        indexLimit = indices.Length - 128;
        indexCount = 0;
    }

    /// <summary>
    /// Rebuilds a flat list of triangles, three indices each, from an encoded buffer. When ranges
    /// is given, ranges[0] is the first start and each later entry is the end of one range. Each
    /// range is decoded on its own and its entry is overwritten with the output count after it.
    /// Example: list ranges {0,6,9} where the second triangle is degenerate become {0,3,6}.
    /// </summary>
    public ArrayList<int> Decode(IndexBuffer2 source, bool flip = false, IReadOnlyArray<int> ranges = null, ArrayList<int> output = null)
    {
        ArrayList<int> triangles;
        // A supplied output list is cleared first, so earlier contents never mix with the new
        // triangles; otherwise a new list with capacity 12 is made.
        if (output == null)
        {
            triangles = new ArrayList<int>(12);
        }
        else
        {
            triangles = output;
            triangles.Clear();
        }

        // The decoder follows the source's Owner, not mode, so Decode runs whether or not Begin
        // was called. The Sector and Packed decoders read node indices out of the codes and look
        // them up in the shadow arrays.
        switch (source.Owner)
        {
            case Quality.Sector:
            {
                if (ranges == null)
                {
                    this.DecodeSector(source.Data, 0, source.Size, flip, triangles);
                }
                else
                {
                    this.DecodeSectorRanges(source.Data, ranges.Array, ranges.Length, flip, triangles);
                }

                break;
            }

            case Quality.List:
            {
                if (ranges == null)
                {
                    Triangulator3.DecodeList(source.Data, 0, source.Size, flip, triangles);
                }
                else
                {
                    Triangulator3.DecodeListRanges(source.Data, ranges.Array, ranges.Length, flip, triangles);
                }

                break;
            }

            case Quality.Strip:
            {
                if (ranges == null)
                {
                    Triangulator3.DecodeStrip(source.Data, 0, source.Size, flip, triangles);
                }
                else
                {
                    Triangulator3.DecodeStripRanges(source.Data, ranges.Array, ranges.Length, flip, triangles);
                }

                break;
            }

            case Quality.Packed:
            {
                if (ranges == null)
                {
                    this.DecodePacked(source.Data, 0, source.Size, flip, triangles);
                }
                else
                {
                    this.DecodePackedRanges(source.Data, ranges.Array, ranges.Length, flip, triangles);
                }

                break;
            }

            // An unknown format is reported and null is returned instead of the list, even when an
            // output list was passed in and already cleared.
            default:
            {
                TinmanException.ReportUnknownItem("Triangulator.Decode", "TriangleMode", (int) source.Owner);
                return null;
            }
        }

        return triangles;
    }

    /// <summary>
    /// Passes the count and an overflow flag (count above indexLimit) to the buffer, then clears
    /// the references and counters so the next Begin starts fresh. Calling it without a preceding
    /// Begin fails on the null buffer.
    /// </summary>
    public void Finish()
    {
        this.buffer.Init(this.indexCount, this.indexCount > this.indexLimit);
        this.buffer = null;
        this.indexCount = 0;
        this.indices = null;
        this.indexLimit = 0;
    }
    
    /// <summary>
    /// Writes the sector itself into vertices[0], then a closed ring: left neighbour, child 0 if
    /// present, parent, child 3, right neighbour, child 2, apex, child 1, and left again. It
    /// returns the count, which is 6 with no children and 10 with all four, so vertices needs room
    /// for ten entries.
    /// </summary>
    public int GetSectorVertices(int sector, [ArrayParam] int[] vertices)
    {
        int parent;
        // The top bits give the slot number, and the mask on the next line leaves the parent
        // index.
        int slot = (parent = this.shadowUpG[sector]) >> 29;
        parent &= -1879048193;
        int node = sector;
        // ~slot + 1 equals -slot, so this reads parent slot (-slot) & 3. On the next line (~slot -
        // 2) & 3 works out to slot ^ 1. Example: slot 1 takes left from parent slot 3 and right
        // from parent slot 0.
        int left = this.shadowDown[parent << 2 | ~slot + 1 & 3] >> 2;
        int right = this.shadowDown[parent << 2 | ~slot - 2 & 3] >> 2;
        int apex = this.shadowUpA[node];
        vertices[0] = node;
        vertices[1] = left;
        int count = 2;
        // node is now the base of its own four slots. A stored child is scaled by four, so the
        // checks below shift it back, and a negative entry means no child.
        node <<= 2;
        int child;
        if ((child = this.shadowDown[node | 0]) >= 0)
        {
            vertices[count++] = child >> 2;
        }

        vertices[count++] = parent;
        if ((child = this.shadowDown[node | 3]) >= 0)
        {
            vertices[count++] = child >> 2;
        }

        vertices[count++] = right;
        if ((child = this.shadowDown[node | 2]) >= 0)
        {
            vertices[count++] = child >> 2;
        }

        vertices[count++] = apex;
        if ((child = this.shadowDown[node | 1]) >= 0)
        {
            vertices[count++] = child >> 2;
        }

        vertices[count++] = left;
        return count;
    }

    [MemberTag]
    public int CloseStrip()
    {
        // Only strips without primitive restart are padded. An odd count gets its last index
        // repeated, which makes it even; the repeat only forms triangles with two equal vertices,
        // and DecodeStrip drops those. It returns the final count either way.
        if (this.mode == Quality.Strip && !this.restartEnabled && (this.indexCount & 1) == 1)
        {
            this.indices[this.indexCount] = this.indices[this.indexCount - 1];
            this.indexCount++;
        }

        return this.indexCount;
    }

    /// <summary>
    /// Returns the four corners of quadrant childIndex around sector, with v2 as the sector. Number
    /// the corners 0 = left neighbour, 1 = parent, 2 = right neighbour, 3 = apex. Quadrant i uses
    /// corner i as v0, child (-i)&amp;3 as v1 with corner (i+1)&amp;3 as fallback, and child i^1 as
    /// v3 with corner (i-1)&amp;3 as fallback. Bits 1 and 2 of the result mark which fallback was
    /// used.
    /// </summary>
    public int FanLeaf(int sector, int childIndex, out IntVector4 corners)
    {
        int parent;
        int slot = (parent = this.shadowUpG[sector]) >> 29;
        parent &= -1879048193;
        int v0, v1, v2, v3;
        int flags = 0;
        // Example for childIndex 1: v0 is the parent, v1 is child 3 or else the right neighbour,
        // and v3 is child 0 or else the left neighbour.
        v2 = sector;
        switch (childIndex)
        {
            case 0:
            {
                v0 = this.shadowDown[parent << 2 | -slot & 3] >> 2;
                v1 = this.shadowDown[sector << 2 | 0] >> 2;
                v3 = this.shadowDown[sector << 2 | 1] >> 2;
                if (v1 < 0)
                {
                    v1 = parent;
                    flags |= 1;
                }

                if (v3 < 0)
                {
                    v3 = this.shadowUpA[sector];
                    flags |= 2;
                }

                break;
            }

            case 1:
            {
                v0 = parent;
                v1 = this.shadowDown[sector << 2 | 3] >> 2;
                v3 = this.shadowDown[sector << 2 | 0] >> 2;
                if (v1 < 0)
                {
                    v1 = this.shadowDown[parent << 2 | slot ^ 1] >> 2;
                    flags |= 1;
                }

                if (v3 < 0)
                {
                    v3 = this.shadowDown[parent << 2 | -slot & 3] >> 2;
                    flags |= 2;
                }

                break;
            }

            case 2:
            {
                v0 = this.shadowDown[parent << 2 | slot ^ 1] >> 2;
                v1 = this.shadowDown[sector << 2 | 2] >> 2;
                v3 = this.shadowDown[sector << 2 | 3] >> 2;
                if (v1 < 0)
                {
                    v1 = this.shadowUpA[sector];
                    flags |= 1;
                }

                if (v3 < 0)
                {
                    v3 = parent;
                    flags |= 2;
                }

                break;
            }

            case 3:
            {
                v0 = this.shadowUpA[sector];
                v1 = this.shadowDown[sector << 2 | 1] >> 2;
                v3 = this.shadowDown[sector << 2 | 2] >> 2;
                if (v1 < 0)
                {
                    v1 = this.shadowDown[parent << 2 | -slot & 3] >> 2;
                    flags |= 1;
                }

                if (v3 < 0)
                {
                    v3 = this.shadowDown[parent << 2 | slot ^ 1] >> 2;
                    flags |= 2;
                }

                break;
            }

            default:
            // A childIndex outside 0 to 3 returns -1 with all corners zero.
            corners = IntVector4.Zero;
            return -1;
        }

        // If any corner is still negative, the shadow state is written to a dump file and the
        // method returns 0 with zeroed corners.
        if (v0 < 0 || v1 < 0 || v2 < 0 || v3 < 0)
        {
            try
            {
                // The exception is thrown and caught right away so its Info text can go into the
                // dump's first section.
                throw TinmanException.Create("Triangulator.FanLeaf", null, null);
            }
            catch (TinmanException error)
            {
                FilePath dumpPath;
                try
                {
                    // The dump holds the error text, all three shadow arrays, and both arguments,
                    // written under the settings directory of the TerrainCacheConfig instance.
                    ErrorDump dump = ErrorDump.Create("C6461B07-6684-412C-89EC-EEB7AAE04FBC");
                    dump.BeginSection("TinmanError").WriteText(error.Info.ToString());
                    dump.BeginSection("shadowDown").WriteArray(this.shadowDown);
                    dump.BeginSection("shadowUpA").WriteArray(this.shadowUpA);
                    dump.BeginSection("shadowUpG").WriteArray(this.shadowUpG);
                    dump.BeginSection("sector").WriteInt(sector);
                    dump.BeginSection("childIdx").WriteInt(childIndex);
                    dumpPath = dump.WriteDumpFile(((TinmanModule) TerrainCacheConfig.Instance).SettingsDirectory);
                }
                catch (TinmanException dumpError)
                {
                    TinmanException.ReportImpossible("Triangulator.FanLeaf", dumpError);
                    corners = default(IntVector4);
                    return 0;
                }

                TinmanException.Report("Triangulator.FanLeaf", dumpPath.ToString());
                corners = default(IntVector4);
                return 0;
            }
        }

        corners = new IntVector4(v0, v1, v2, v3);
        return flags;
    }

    [MemberTag]
    public void EmitLeaf(int sector)
    {
        if (this.indexCount > this.indexLimit) { return; }

        if (this.mode == Quality.Sector)
        {
            this.EmitSectorCodes(sector, 64);
            return;
        }

        int parent;
        // slot holds the complement of the shifted value here. So slot + 1 & 3 is (-s) & 3 and
        // slot - 2 & 3 is s ^ 1 for the original s, the same neighbours GetSectorVertices picks.
        int slot = ~((parent = this.shadowUpG[sector]) >> 29);
        parent &= -1879048193;
        // parent is scaled by four so it can be OR'ed with a slot, and center undoes that to get
        // the plain vertex.
        parent <<= 2;
        int node = sector << 2;
        int left = this.shadowDown[parent | slot + 1 & 3] >> 2;
        int right = this.shadowDown[parent | slot - 2 & 3] >> 2;
        int center = parent >> 2;
        int apex = this.shadowUpA[sector];
        switch (this.mode)
        {
            default:
            return;
            case Quality.Strip:
            {
                // The strip opens at the apex. flipped swaps both the order of the halves and the
                // slot pairs each half walks, which reverses winding.
                this.StartStrip(apex);
                if (this.flipped)
                {
                    this.StripBackward23(node, right, center);
                    this.StripForward01(node, left, apex);
                }
                else
                {
                    this.StripBackward10(node, left, center);
                    this.StripForward32(node, right, apex);
                }

                break;
            }

            case Quality.List:
            {
                if (this.flipped)
                {
                    this.ListLowFlipped(node, left, center, apex);
                    this.ListHighFlipped(node, right, center, apex);
                }
                else
                {
                    this.ListLow(node, left, center, apex);
                    this.ListHigh(node, right, center, apex);
                }

                break;
            }

            case Quality.Packed:
            {
                // The packed emitters take node values scaled by four, like shadowDown entries,
                // which is why the vertices are shifted here. Their first argument is the sector's
                // raw slot 0 or slot 3 entry.
                this.PackedLeft(
                    this.shadowDown[node | 0],
                    node,
                    left << 2,
                    center << 2,
                    apex << 2);
                this.PackedRight(
                    this.shadowDown[node | 3],
                    node,
                    right << 2,
                    center << 2,
                    apex << 2);
                break;
            }
        }
    }

    [MemberTag]
    public void EmitSectorLeaf(int sector, int childIndex)
    {
        if (this.indexCount > this.indexLimit) { return; }
        if (this.mode == Quality.Sector)
        {
            this.WriteSectorCode(sector << 2, childIndex);
            return;
        }

        int slot, parent;
        slot = (parent = this.shadowUpG[sector]) >> 29;
        parent &= -1879048193;
        // (-slot) & 3 and slot ^ 1 pick the left and right neighbours, as in FanLeaf.
        int left = this.shadowDown[parent << 2 | -slot & 3] >> 2;
        int right = this.shadowDown[parent << 2 | slot ^ 1] >> 2;
        int first, last;
        int center = sector;
        int corner;
        bool onEdge = false;
        switch (childIndex)
        {
            case 0:
            {
                corner = left;
                first = this.shadowDown[sector << 2 | 0] >> 2;
                last = this.shadowDown[sector << 2 | 1] >> 2;
                // A missing first child falls back to the next corner in the order left, parent,
                // right, apex. Example: for childIndex 2 an empty slot 2 uses the apex. onEdge
                // records the fallback for the packed branch.
                if (first < 0)
                {
                    first = parent;
                    onEdge = true;
                }

                break;
            }

            case 1:
            {
                corner = parent;
                first = this.shadowDown[sector << 2 | 3] >> 2;
                last = this.shadowDown[sector << 2 | 0] >> 2;
                if (first < 0)
                {
                    first = right;
                    onEdge = true;
                }

                break;
            }

            case 2:
            {
                corner = right;
                first = this.shadowDown[sector << 2 | 2] >> 2;
                last = this.shadowDown[sector << 2 | 3] >> 2;
                if (first < 0)
                {
                    first = this.shadowUpA[sector];
                    onEdge = true;
                }

                break;
            }

            case 3:
            {
                corner = this.shadowUpA[sector];
                first = this.shadowDown[sector << 2 | 1] >> 2;
                last = this.shadowDown[sector << 2 | 2] >> 2;
                if (first < 0)
                {
                    first = left;
                    onEdge = true;
                }

                break;
            }

            default:
            TinmanException.Report("Triangulator.SectorLeaf", null);
            return;
        }

        switch (this.mode)
        {
            default:
            return;
            // The sequence first, center, corner, last reads back through DecodeStrip as (first,
            // center, corner) and (corner, center, last), the same triangles as the unflipped List
            // branch. This works because StartStrip places first at an even position or right
            // after a restart.
            case Quality.Strip:
            {
                this.StartStrip(first);
                if (this.flipped)
                {
                    this.indices[this.indexCount++] = corner;
                    this.indices[this.indexCount++] = center;
                }
                else
                {
                    this.indices[this.indexCount++] = center;
                    this.indices[this.indexCount++] = corner;
                }

                if (last >= 0)
                {
                    this.indices[this.indexCount++] = last;
                }

                break;
            }

            case Quality.List:
            {
                if (this.flipped)
                {
                    this.WriteTriangle(first, corner, center);
                    if (last >= 0)
                    {
                        this.WriteTriangle(center, corner, last);
                    }
                }
                else
                {
                    this.WriteTriangle(first, center, corner);
                    if (last >= 0)
                    {
                        this.WriteTriangle(corner, center, last);
                    }
                }

                break;
            }

            case Quality.Packed:
            {
                // Each triangle becomes one EncodeTriangle code. forward and backward are passed
                // as opposites, so each code selects a single fan half in DecodePacked. Quadrants
                // 0 and 3 take left as the edge vertex, and 1 and 2 take right.
                switch (childIndex)
                {
                    case 0:
                    case 3:
                    {
                        int edge = left;
                        bool forward;
                        if (onEdge)
                        {
                            // With the fallback, the first triangle is encoded from the parent;
                            // otherwise it is encoded from the edge vertex through center to
                            // first.
                            forward = childIndex < 2;
                            this.indices[this.indexCount++] = this.EncodeTriangle(parent, edge, center, forward, !forward);
                        }
                        else
                        {
                            forward = (childIndex & 1) == 0;
                            this.indices[this.indexCount++] = this.EncodeTriangle(edge, center, first, forward, !forward);
                        }

                        if (last >= 0)
                        {
                            forward = (childIndex & 1) == 0;
                            this.indices[this.indexCount++] = this.EncodeTriangle(
                                childIndex < 2
                                    ? left
                                    : right, center, last, forward, !forward);
                        }

                        break;
                    }

                    default:
                    {
                        int edge = right;
                        bool forward;
                        if (onEdge)
                        {
                            forward = childIndex < 2;
                            this.indices[this.indexCount++] = this.EncodeTriangle(parent, edge, center, forward, !forward);
                        }
                        else
                        {
                            forward = (childIndex & 1) == 0;
                            this.indices[this.indexCount++] = this.EncodeTriangle(edge, center, first, forward, !forward);
                        }

                        if (last >= 0)
                        {
                            forward = (childIndex & 1) == 0;
                            this.indices[this.indexCount++] = this.EncodeTriangle(
                                childIndex < 2
                                    ? left
                                    : right, center, last, forward, !forward);
                        }

                        break;
                    }
                }

                break;
            }
        }
    }

    private static void AddTriangle(int first, int second, int third, ArrayList<int> triangles)
    {
        triangles.Add(first);
        triangles.Add(second);
        triangles.Add(third);
    }

    /// <summary>
    /// Reads whole triples from start. Trailing indices that don't fill a triple are ignored; for
    /// example start 0 and end 7 decodes triples at 0 and 3 and skips index 6.
    /// </summary>
    private static void DecodeList([ArrayParam] int[] source, int start, int end, bool flip, ArrayList<int> triangles)
    {
        for (int i = start + 2; i < end; i += 3)
        {
            int v0 = source[i - 2];
            int v1 = source[i - 1];
            int v2 = source[i];
            // Triangles with a repeated vertex are dropped, which removes padding and degenerate
            // joins.
            if (v0 == v1 || v1 == v2 || v2 == v0) { continue; }
            // flip swaps the last two vertices, which reverses winding.
            if (flip)
            {
                Triangulator3.AddTriangle(v0, v2, v1, triangles);
                continue;
            }

            Triangulator3.AddTriangle(v0, v1, v2, triangles);
        }
    }

    private static void DecodeListRanges([ArrayParam] int[] source, [ArrayParam] int[] ranges, int rangeCount, bool flip, ArrayList<int> triangles)
    {
        // The range end is kept in a local before ranges[i] is overwritten, so rewriting the array
        // does not change where the next range starts. A rangeCount of 1 decodes nothing.
        if (rangeCount <= 0) { return; }
        int end = ranges[0];
        for (int i = 1; i < rangeCount; i++)
        {
            int start = end;
            end = ranges[i];
            Triangulator3.DecodeList(source, start, end, flip, triangles);
            ranges[i] = triangles.Count;
        }
    }

    /// <summary>
    /// Slides a three-index window over the strip. Odd windows swap two vertices so the winding
    /// stays the same along the strip. Example: a b c d gives (a,b,c) and then (b,d,c).
    /// </summary>
    private static void DecodeStrip([ArrayParam] int[] source, int start, int end, bool flip, ArrayList<int> triangles)
    {
        if (end - start < 3) { return; }
        int v0 = source[start];
        int v1 = source[start + 1];
        bool odd = flip;
        for (int i = start + 2; i < end; i++)
        {
            int v2 = source[i];
            // A negative index is a restart marker. Windows that touch one emit nothing and reset
            // parity to flip, so the first triangle after a restart uses base winding.
            if (v0 >= 0 && v1 >= 0 && v2 >= 0)
            {
                if (v0 != v1 && v1 != v2 && v2 != v0)
                {
                    if (odd)
                    {
                        Triangulator3.AddTriangle(v0, v2, v1, triangles);
                    }
                    else
                    {
                        Triangulator3.AddTriangle(v0, v1, v2, triangles);
                    }
                }

                // Degenerate windows still toggle parity. The duplicate-index joins written by
                // StartStrip depend on this to keep the winding in step.
                odd = !odd;
            }
            else
            {
                odd = flip;
            }

            v0 = v1;
            v1 = v2;
        }
    }

    private static void DecodeStripRanges([ArrayParam] int[] source, [ArrayParam] int[] ranges, int rangeCount, bool flip, ArrayList<int> triangles)
    {
        // Same in-place rewrite of ranges as DecodeListRanges, applied per strip range.
        if (rangeCount <= 0) { return; }
        int end = ranges[0];
        for (int i = 1; i < rangeCount; i++)
        {
            int start = end;
            end = ranges[i];
            Triangulator3.DecodeStrip(source, start, end, flip, triangles);
            ranges[i] = triangles.Count;
        }
    }

    /// <summary>
    /// Expands sector codes written by WriteSectorCode. Child values 0 to 3 give one quadrant of at
    /// most two triangles. The value 4 walks the whole subtree under the coded node with an
    /// explicit stack.
    /// </summary>
    private void DecodeSector([ArrayParam] int[] source, int start, int end, bool flip, ArrayList<int> triangles)
    {
        for (int i = start; i < end; i++)
        {
            int code = source[i];
            // Bits 0 to 2 hold the child value, bit 3 the flipped flag, and bits 4 and up the
            // sector index. Example: code 58 decodes as child 2, reverse set, sector 3.
            int childIndex = code & 7;
            bool reverse = (code & 8) != 0;
            reverse ^= flip;
            int sector = code >> 4 & 268435455;
            int parent = this.GetShadowUpG(sector);
            int slot = parent >> 29 & 3;
            parent &= -1879048193;
            // Corners in the order left neighbour, parent, right neighbour, apex, the same
            // numbering FanLeaf and EmitSectorLeaf use.
            var corners = new IntVector4(
                this.GetChild(parent, -slot & 3),
                parent,
                this.GetChild(parent, slot ^ 1),
                this.GetShadowUpA(sector));
            int swap;
            if (childIndex < 4)
            {
                // Example for childIndex 1: edge is child 3 or else the right neighbour, opposite
                // is child 0, and corner is the parent.
                int edge = this.GetChild(sector, -childIndex & 3);
                if (edge < 0)
                {
                    edge = corners.Component(childIndex + 1 & 3, 0);
                }

                int opposite = this.GetChild(sector, childIndex ^ 1);
                int corner = corners.Component(childIndex, 0);
                // Swapping sector and corner reverses both triangles, which matches the vertex
                // order the flipped List branch writes.
                if (reverse)
                {
                    swap = corner;
                    corner = sector;
                    sector = swap;
                }

                Triangulator3.AddTriangle(sector, corner, edge, triangles);
                if (opposite >= 0)
                {
                    Triangulator3.AddTriangle(corner, sector, opposite, triangles);
                }
            }
            else
            {
                // The stack holds triples of (vertex, node, side). Its 129 entries hold 43
                // triples, and each split below pops one triple and pushes two.
                var stack = new int[129];
                int top = -1;
                // Seeds the right neighbour with side 2 and the left neighbour with side 0. The
                // left triple is on top, so it is processed first.
                stack[++top] = corners.Z;
                stack[++top] = sector;
                stack[++top] = 2;
                stack[++top] = corners.X;
                stack[++top] = sector;
                stack[++top] = 0;
                // Popped in reverse of push order: side, then node, then vertex.
                while (top >= 2)
                {
                    int side = stack[top--];
                    sector = stack[top--];
                    int near, far;
                    int vertex = stack[top--];
                    near = this.GetChild(sector, side);
                    far = this.GetChild(sector, side ^ 1);
                    // When both children exist, the node splits into two triples with the node as
                    // their vertex. The far child with side 2 is pushed last, so it is handled
                    // first.
                    if (near >= 0 && far >= 0)
                    {
                        stack[++top] = sector;
                        stack[++top] = near;
                        stack[++top] = 0;
                        stack[++top] = sector;
                        stack[++top] = far;
                        stack[++top] = 2;
                        continue;
                    }

                    int outer, inner;
                    // outer and inner are the node's parent and apex. Which is which depends on
                    // side and reverse, so the emitted triangles keep one winding.
                    if ((side == 0) ^ reverse)
                    {
                        outer = this.GetShadowUpG(sector) & -1879048193;
                        inner = this.GetShadowUpA(sector);
                    }
                    else
                    {
                        outer = this.GetShadowUpA(sector);
                        inner = this.GetShadowUpG(sector) & -1879048193;
                    }

                    // A node with no children gives two triangles joining vertex to its parent and
                    // its apex.
                    if (near < 0 && far < 0)
                    {
                        Triangulator3.AddTriangle(sector, vertex, outer, triangles);
                        Triangulator3.AddTriangle(sector, inner, vertex, triangles);
                        continue;
                    }

                    // With one child, the walk below follows the chain by alternating slots side
                    // and side ^ 3, that is 2 then 1, or 1 then 2 when reversed.
                    side = 2;
                    if (reverse)
                    {
                        swap = near;
                        near = far;
                        far = swap;
                        side ^= 3;
                    }

                    if (near >= 0)
                    {
                        Triangulator3.AddTriangle(sector, vertex, near, triangles);
                        Triangulator3.AddTriangle(sector, inner, vertex, triangles);
                    }
                    else
                    {
                        // If only the far child exists, two triangles are written against it first
                        // and the walk restarts from that child, with inner now serving as outer.
                        Triangulator3.AddTriangle(sector, far, vertex, triangles);
                        Triangulator3.AddTriangle(sector, vertex, outer, triangles);
                        near = far;
                        outer = inner;
                        swap = this.GetChild(near, side);
                        if (swap < 0)
                        {
                            Triangulator3.AddTriangle(sector, outer, near, triangles);
                            continue;
                        }

                        Triangulator3.AddTriangle(sector, swap, near, triangles);
                        sector = near;
                        near = swap;
                    }

                    far = outer;
                    swap = this.GetChild(near, side ^ 3);
                    // Each step writes a fan triangle and advances sector and near along the
                    // chain. When the alternate slot is empty, far takes the last chain node and
                    // near returns to outer for the closing triangle.
                    while (swap >= 0)
                    {
                        Triangulator3.AddTriangle(sector, near, swap, triangles);
                        sector = near;
                        near = swap;
                        swap = this.GetChild(near, side);
                        if (swap >= 0)
                        {
                            Triangulator3.AddTriangle(sector, swap, near, triangles);
                            sector = near;
                            near = swap;
                            swap = this.GetChild(near, side ^ 3);
                            continue;
                        }

                        far = near;
                        near = outer;
                    }

                    Triangulator3.AddTriangle(sector, near, far, triangles);
                }
            }
        }
    }

    private void DecodeSectorRanges([ArrayParam] int[] source, [ArrayParam] int[] ranges, int rangeCount, bool flip, ArrayList<int> triangles)
    {
        if (rangeCount <= 0) { return; }
        int end = ranges[0];
        for (int i = 1; i < rangeCount; i++)
        {
            int start = end;
            end = ranges[i];
            this.DecodeSector(source, start, end, flip, triangles);
            ranges[i] = triangles.Count;
        }
    }

    /// <summary>
    /// Expands packed codes from EncodeTriangle and PackedLeft/PackedRight. Bits 6 and up hold a
    /// node (masked to 26 bits); code &gt;&gt; 1 &amp; 3 selects its child slot and code &amp; 3
    /// the grandchild slot. Each code yields up to two fans around the grandchild, one per half.
    /// </summary>
    private void DecodePacked([ArrayParam] int[] source, int start, int end, bool flip, ArrayList<int> triangles)
    {
        for (int i = start; i < end; i++)
        {
            int code = source[i];
            bool reverse;
            int node = code >> 6 & 67108863;
            int child = this.GetChild(node, code >> 1 & 3);
            int grandChild = this.GetChild(child, code & 3);
            reverse = (code & 32) != 0;
            reverse ^= flip;
            bool skipFirst;
            int halfEnd, startVertex, endVertex, side;
            // Bit 0 decides which half starts at node and which at the grandchild's apex, and it
            // swaps the meaning of bits 8 and 16. Example with bit 0 clear: code 24 runs both
            // halves, bit 8 alone runs half 0, and bit 16 alone runs half 1.
            if ((code & 1) == 0)
            {
                skipFirst = (code & 8) == 0;
                halfEnd = (code & 16) != 0
                    ? 2
                    : 1;
                startVertex = node;
                endVertex = this.GetShadowUpA(grandChild);
                side = 0;
            }
            else
            {
                skipFirst = (code & 16) == 0;
                halfEnd = (code & 8) != 0
                    ? 2
                    : 1;
                startVertex = this.GetShadowUpA(grandChild);
                endVertex = node;
                side = 2;
            }

            for (int half = skipFirst
                ? 1
                : 0; half < halfEnd; half++)
            {
                int apex;
                if (half == 0)
                {
                    apex = startVertex;
                }
                else
                {
                    apex = endVertex;
                }

                // direction is 2 for half 0 and 1 for half 1, since 2 ^ 3 is 1. It names the child
                // slot followed first along the chain.
                int direction = 2 ^ half * 3;
                int next = this.GetChild(grandChild, side ^ half);
                int current = grandChild;
                int previous = child;
                int fan;
                // When exactly one of half and reverse is set, the first triangle is written in
                // the other orientation and direction is flipped, which mirrors the fan.
                if ((half != 0) ^ reverse)
                {
                    if (next < 0)
                    {
                        Triangulator3.AddTriangle(previous, current, apex, triangles);
                        continue;
                    }

                    fan = next;
                    Triangulator3.AddTriangle(previous, current, fan, triangles);
                    direction ^= 3;
                    next = this.GetChild(next, direction);
                    previous = current;
                    current = fan;
                }

                // Walks the chain by alternating direction ^ 3 and direction. At a chain end, apex
                // and previous swap so the closing triangle fans from the last node.
                while (next >= 0)
                {
                    fan = next;
                    Triangulator3.AddTriangle(fan, current, previous, triangles);
                    next = this.GetChild(next, direction ^ 3);
                    previous = current;
                    current = fan;
                    if (next >= 0)
                    {
                        fan = next;
                        Triangulator3.AddTriangle(previous, current, fan, triangles);
                        next = this.GetChild(next, direction);
                        previous = current;
                        current = fan;
                    }
                    else
                    {
                        fan = previous;
                        previous = apex;
                        apex = fan;
                    }
                }

                Triangulator3.AddTriangle(apex, current, previous, triangles);
            }
        }
    }

    private void DecodePackedRanges([ArrayParam] int[] source, [ArrayParam] int[] ranges, int rangeCount, bool flip, ArrayList<int> triangles)
    {
        if (rangeCount <= 0) { return; }
        int end = ranges[0];
        for (int i = 1; i < rangeCount; i++)
        {
            int start = end;
            end = ranges[i];
            this.DecodePacked(source, start, end, flip, triangles);
            ranges[i] = triangles.Count;
        }
    }

    [HotPath]
    private int FindChildSlot(int node, int child)
    {
        var nodeBase = node << 2;
        var target = child << 2;
        for (int slot = 0; slot < 4; slot++)
        {
            if (this.shadowDown[nodeBase | slot] == target)
            {
                return slot;
            }
        }

        return -1;
    }

    /// <summary>
    /// Breadth-first from sector. Quadrants whose grandchild is empty are written as single codes,
    /// and non-empty grandchildren are queued. Each written code uses one unit of budget. Queued
    /// entries that remain when the loop stops are flushed as whole-subtree codes (child value 4).
    /// </summary>
    private void EmitSectorCodes(int sector, int budget)
    {
        this.queue.Clear();
        this.queue.PushBack(sector << 2);
        int entry;
        int child;
        int lowGrandChild;
        int highGrandChild;
        do
        {
            entry = this.queue.PopFront();
            // Slot 0's child supplies quadrants 0 and 1 through its slots 0 and 1, and slot 2's
            // child supplies quadrants 2 and 3. If that child is missing, both of its quadrant
            // codes are written directly.
            if ((child = this.shadowDown[entry | 0]) >= 0)
            {
                if ((lowGrandChild = this.shadowDown[child | 0]) >= 0)
                {
                    this.queue.PushBack(lowGrandChild);
                }
                else
                {
                    this.WriteSectorCode(entry, 0);
                    budget--;
                }

                if ((lowGrandChild = this.shadowDown[child | 1]) >= 0)
                {
                    this.queue.PushBack(lowGrandChild);
                }
                else
                {
                    this.WriteSectorCode(entry, 1);
                    budget--;
                }
            }
            else
            {
                this.WriteSectorCode(entry, 0);
                this.WriteSectorCode(entry, 1);
                budget -= 2;
            }

            if ((child = this.shadowDown[entry | 2]) >= 0)
            {
                if ((highGrandChild = this.shadowDown[child | 0]) >= 0)
                {
                    this.queue.PushBack(highGrandChild);
                }
                else
                {
                    this.WriteSectorCode(entry, 2);
                    budget--;
                }

                if ((highGrandChild = this.shadowDown[child | 1]) >= 0)
                {
                    this.queue.PushBack(highGrandChild);
                }
                else
                {
                    this.WriteSectorCode(entry, 3);
                    budget--;
                }
            }
            else
            {
                this.WriteSectorCode(entry, 2);
                this.WriteSectorCode(entry, 3);
                budget -= 2;
            }

            // The loop stops when the queue empties, or when the number of queued entries reaches
            // the remaining budget. No limit check happens inside this loop.
            if (this.queue.Count <= 0) { break; }
        } while (this.queue.Count < budget);

        // Each remaining entry becomes one child-4 code. Entries still queued when the count
        // passes the limit are dropped.
        while (this.queue.Count > 0 && this.indexCount <= this.indexLimit)
        {
            this.WriteSectorCode(this.queue.PopFront(), 4);
        }
    }

    /// <summary>
    /// node arrives scaled by four, so node &lt;&lt; 2 puts the plain index at bit 4. Example:
    /// sector 3, child 2 and flipped give 2 | 8 | 48 = 58.
    /// </summary>
    private void WriteSectorCode(int node, int child)
    {
        int code = child;
        if (this.flipped)
        {
            code |= 8;
        }

        code |= node << 2;
        this.indices[this.indexCount++] = code;
    }

    private void ListLow(int node, int pivot, int first, int second)
    {
        int childA = this.shadowDown[node | 0];
        int childB = this.shadowDown[node | 1];
        node >>= 2;
        // (a | b) >= 0 holds only when both values are non-negative, because OR keeps any sign
        // bit: -1 | 8 is -1.
        if ((childA | childB) >= 0)
        {
            this.ListHigh(childB, node, pivot, second);
            this.ListLow(childA, node, pivot, first);
            return;
        }

        // The limit is checked only before writing, after any recursion, so a deep subtree is
        // still walked when the buffer is full.
        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            this.ListLowFan(childA, node, pivot, second, first);
            return;
        }

        if (childB >= 0)
        {
            this.ListHighFan(childB, node, pivot, first, second);
            return;
        }

        this.WriteTriangle(node, pivot, first);
        this.WriteTriangle(node, second, pivot);
    }

    private void ListLowFan(int child, int center, int pivot, int first, int second)
    {
        this.WriteTriangle(center, pivot, child >> 2);
        this.WriteTriangle(center, first, pivot);
        int next;
        while (true)
        {
            if ((next = this.shadowDown[child | 1]) < 0) { break; }
            this.WriteTriangle(center, child >> 2, next >> 2);
            center = next >> 2;
            if ((next = this.shadowDown[next | 2]) < 0) { break; }
            this.WriteTriangle(center, child >> 2, next >> 2);
            child = next;
        }

        this.WriteTriangle(center, child >> 2, second);
    }

    private void ListHigh(int node, int pivot, int first, int second)
    {
        int childA = this.shadowDown[node | 2];
        int childB = this.shadowDown[node | 3];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.ListLow(childA, node, pivot, second);
            this.ListHigh(childB, node, pivot, first);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            this.ListLowFan(childA, node, pivot, first, second);
            return;
        }

        if (childB >= 0)
        {
            this.ListHighFan(childB, node, pivot, second, first);
            return;
        }

        this.WriteTriangle(node, pivot, second);
        this.WriteTriangle(node, first, pivot);
    }

    private void ListHighFan(int child, int center, int pivot, int first, int second)
    {
        this.WriteTriangle(center, child >> 2, pivot);
        this.WriteTriangle(center, pivot, first);
        while (true)
        {
            int next;
            if ((next = this.shadowDown[child | 2]) < 0) { break; }
            this.WriteTriangle(center, next >> 2, child >> 2);
            center = next >> 2;
            if ((next = this.shadowDown[next | 1]) < 0) { break; }
            this.WriteTriangle(center, next >> 2, child >> 2);
            child = next;
        }

        this.WriteTriangle(center, second, child >> 2);
    }

    private void ListLowFlipped(int node, int pivot, int first, int second)
    {
        int childA = this.shadowDown[node | 0];
        int childB = this.shadowDown[node | 1];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.ListHighFlipped(childB, node, pivot, second);
            this.ListLowFlipped(childA, node, pivot, first);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            this.ListLowFlippedFan(childA, node, pivot, second, first);
            return;
        }

        if (childB >= 0)
        {
            this.ListHighFlippedFan(childB, node, pivot, first, second);
            return;
        }

        this.WriteTriangle(node, first, pivot);
        this.WriteTriangle(node, pivot, second);
    }

    private void ListLowFlippedFan(int child, int center, int pivot, int first, int second)
    {
        this.WriteTriangle(center, child >> 2, pivot);
        this.WriteTriangle(center, pivot, first);
        while (true)
        {
            int next;
            if ((next = this.shadowDown[child | 1]) < 0) { break; }
            this.WriteTriangle(center, next >> 2, child >> 2);
            center = next >> 2;
            if ((next = this.shadowDown[next | 2]) < 0) { break; }
            this.WriteTriangle(center, next >> 2, child >> 2);
            child = next;
        }

        this.WriteTriangle(center, second, child >> 2);
    }

    private void ListHighFlipped(int node, int pivot, int first, int second)
    {
        int childA = this.shadowDown[node | 2];
        int childB = this.shadowDown[node | 3];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.ListLowFlipped(childA, node, pivot, second);
            this.ListHighFlipped(childB, node, pivot, first);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            this.ListLowFlippedFan(childA, node, pivot, first, second);
            return;
        }

        if (childB >= 0)
        {
            this.ListHighFlippedFan(childB, node, pivot, second, first);
            return;
        }

        this.WriteTriangle(node, second, pivot);
        this.WriteTriangle(node, pivot, first);
    }

    private void ListHighFlippedFan(int child, int center, int pivot, int first, int second)
    {
        this.WriteTriangle(center, pivot, child >> 2);
        this.WriteTriangle(center, first, pivot);
        while (true)
        {
            int next;
            if ((next = this.shadowDown[child | 2]) < 0) { break; }
            this.WriteTriangle(center, child >> 2, next >> 2);
            center = next >> 2;
            if ((next = this.shadowDown[next | 1]) < 0) { break; }
            this.WriteTriangle(center, child >> 2, next >> 2);
            child = next;
        }

        this.WriteTriangle(center, child >> 2, second);
    }

    private void WriteTriangle(int first, int second, int third)
    {
        this.indices[this.indexCount++] = first;
        this.indices[this.indexCount++] = second;
        this.indices[this.indexCount++] = third;
    }

    [HotPath]
    private int EncodeTriangle(int first, int second, int third, bool forward, bool backward)
    {
        int code = this.FindChildSlot(first, second) << 1 | this.FindChildSlot(second, third);
        if (forward)
        {
            code |= 8;
        }

        if (backward)
        {
            code |= 16;
        }

        if (this.flipped)
        {
            code |= 32;
        }

        code |= first << 6;
        return code;
    }

    private void StartStrip(int vertex)
    {
        if (this.indexCount == 0)
        {
            this.indices[this.indexCount++] = vertex;
            return;
        }

        if (this.restartEnabled)
        {
            this.indices[this.indexCount++] = -1;
            this.indices[this.indexCount++] = vertex;
            return;
        }

        // Without restart, the strip is joined by repeating the last index and then the vertex two
        // or three times, so the vertex lands on an even position. Example: with a count of 5 the
        // writes go to 5, 6, 7 and 8; with a count of 4 they go to 4, 5 and 6. DecodeStrip drops
        // the degenerate triangles in between.
        bool odd = (this.indexCount & 1) != 0;
        this.indices[this.indexCount] = this.indices[this.indexCount - 1];
        this.indexCount++;
        this.indices[this.indexCount++] = vertex;
        if (odd)
        {
            this.indices[this.indexCount++] = vertex;
        }

        this.indices[this.indexCount++] = vertex;
    }

    private void StripForward01(int node, int left, int right)
    {
        int childA = this.shadowDown[node];
        int childB = this.shadowDown[node | 1];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.StripClosed10(childA, node, left);
            this.StripBackward32(childB, node, right);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            childB = this.shadowDown[childA | 1];
            if (childB < 0)
            {
                this.indices[this.indexCount++] = node;
            }
            else
            {
                this.StripChainHigh(childB);
            }

            this.indices[this.indexCount++] = childA >> 2;
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = right;
            return;
        }

        if (childB >= 0)
        {
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            while (true)
            {
                this.indices[this.indexCount++] = childB >> 2;
                if ((childA = this.shadowDown[childB | 2]) < 0) { break; }
                this.indices[this.indexCount++] = childA >> 2;
                if ((childA = this.shadowDown[childA | 1]) < 0)
                {
                    this.indices[this.indexCount++] = childB >> 2;
                    break;
                }

                childB = childA;
            }

            this.indices[this.indexCount++] = right;
            return;
        }

        this.indices[this.indexCount++] = node;
        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = right;
    }

    private void StripForward10(int node, int left, int right)
    {
        int childA = this.shadowDown[node | 1];
        int childB = this.shadowDown[node];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.StripClosed23(childA, node, left);
            this.StripBackward01(childB, node, right);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            childB = this.shadowDown[childA | 2];
            if (childB < 0)
            {
                this.indices[this.indexCount++] = node;
            }
            else
            {
                this.StripChainLow(childB);
            }

            this.indices[this.indexCount++] = childA >> 2;
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = right;
            return;
        }

        if (childB >= 0)
        {
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            while (true)
            {
                this.indices[this.indexCount++] = childB >> 2;
                if ((childA = this.shadowDown[childB | 1]) < 0) { break; }
                this.indices[this.indexCount++] = childA >> 2;
                if ((childA = this.shadowDown[childA | 2]) < 0)
                {
                    this.indices[this.indexCount++] = childB >> 2;
                    break;
                }

                childB = childA;
            }

            this.indices[this.indexCount++] = right;
            return;
        }

        this.indices[this.indexCount++] = node;
        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = right;
    }

    private void StripForward23(int node, int left, int right)
    {
        int childA = this.shadowDown[node | 2];
        int childB = this.shadowDown[node | 3];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.StripClosed10(childA, node, left);
            this.StripBackward32(childB, node, right);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            childB = this.shadowDown[childA | 1];
            if (childB < 0)
            {
                this.indices[this.indexCount++] = node;
            }
            else
            {
                this.StripChainHigh(childB);
            }

            this.indices[this.indexCount++] = childA >> 2;
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = right;
            return;
        }

        if (childB >= 0)
        {
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            while (true)
            {
                this.indices[this.indexCount++] = childB >> 2;
                if ((childA = this.shadowDown[childB | 2]) < 0) { break; }
                this.indices[this.indexCount++] = childA >> 2;
                if ((childA = this.shadowDown[childA | 1]) < 0)
                {
                    this.indices[this.indexCount++] = childB >> 2;
                    break;
                }

                childB = childA;
            }

            this.indices[this.indexCount++] = right;
            return;
        }

        this.indices[this.indexCount++] = node;
        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = right;
    }

    private void StripForward32(int node, int left, int right)
    {
        int childA = this.shadowDown[node | 3];
        int childB = this.shadowDown[node | 2];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.StripClosed23(childA, node, left);
            this.StripBackward01(childB, node, right);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            childB = this.shadowDown[childA | 2];
            if (childB < 0)
            {
                this.indices[this.indexCount++] = node;
            }
            else
            {
                this.StripChainLow(childB);
            }

            this.indices[this.indexCount++] = childA >> 2;
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = right;
            return;
        }

        if (childB >= 0)
        {
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            while (true)
            {
                this.indices[this.indexCount++] = childB >> 2;
                if ((childA = this.shadowDown[childB | 1]) < 0) { break; }
                this.indices[this.indexCount++] = childA >> 2;
                if ((childA = this.shadowDown[childA | 2]) < 0)
                {
                    this.indices[this.indexCount++] = childB >> 2;
                    break;
                }

                childB = childA;
            }

            this.indices[this.indexCount++] = right;
            return;
        }

        this.indices[this.indexCount++] = node;
        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = right;
    }

    private void StripChainLow(int node)
    {
        int child = this.shadowDown[node | 1];
        node >>= 2;
        if (child >= 0)
        {
            int grandChild = this.shadowDown[child | 2];
            if (grandChild < 0)
            {
                this.indices[this.indexCount++] = node;
            }
            else
            {
                this.StripChainLow(grandChild);
            }

            this.indices[this.indexCount++] = child >> 2;
        }

        this.indices[this.indexCount++] = node;
    }

    private void StripChainHigh(int node)
    {
        int child = this.shadowDown[node | 2];
        node >>= 2;
        if (child >= 0)
        {
            int grandChild = this.shadowDown[child | 1];
            if (grandChild < 0)
            {
                this.indices[this.indexCount++] = node;
            }
            else
            {
                this.StripChainHigh(grandChild);
            }

            this.indices[this.indexCount++] = child >> 2;
        }

        this.indices[this.indexCount++] = node;
    }

    private void StripBackward01(int node, int left, int right)
    {
        int childA = this.shadowDown[node];
        int childB = this.shadowDown[node | 1];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.StripForward10(childA, node, left);
            this.StripClosed32(childB, node, right);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            this.StripChainLow(childA);
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = right;
            return;
        }

        if (childB >= 0)
        {
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            int next;
            do
            {
                this.indices[this.indexCount++] = childB >> 2;
                if ((childB = this.shadowDown[childB | 2]) < 0)
                {
                    this.indices[this.indexCount++] = node;
                    break;
                }

                this.indices[this.indexCount++] = node = childB >> 2;
                next = this.shadowDown[childB | 1];
                childB = next;
            } while (next >= 0);

            this.indices[this.indexCount++] = right;
            return;
        }

        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = node;
        this.indices[this.indexCount++] = right;
    }

    private void StripBackward10(int node, int left, int right)
    {
        int childA = this.shadowDown[node | 1];
        int childB = this.shadowDown[node];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.StripForward23(childA, node, left);
            this.StripClosed01(childB, node, right);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            this.StripChainHigh(childA);
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = right;
            return;
        }

        if (childB >= 0)
        {
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            int next;
            do
            {
                this.indices[this.indexCount++] = childB >> 2;
                if ((childB = this.shadowDown[childB | 1]) < 0)
                {
                    this.indices[this.indexCount++] = node;
                    break;
                }

                this.indices[this.indexCount++] = node = childB >> 2;
                next = this.shadowDown[childB | 2];
                childB = next;
            } while (next >= 0);

            this.indices[this.indexCount++] = right;
            return;
        }

        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = node;
        this.indices[this.indexCount++] = right;
    }

    private void StripBackward23(int node, int left, int right)
    {
        int childA = this.shadowDown[node | 2];
        int childB = this.shadowDown[node | 3];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.StripForward10(childA, node, left);
            this.StripClosed32(childB, node, right);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            this.StripChainLow(childA);
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = right;
            return;
        }

        if (childB >= 0)
        {
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            int next;
            do
            {
                this.indices[this.indexCount++] = childB >> 2;
                if ((childB = this.shadowDown[childB | 2]) < 0)
                {
                    this.indices[this.indexCount++] = node;
                    break;
                }

                this.indices[this.indexCount++] = node = childB >> 2;
                next = this.shadowDown[childB | 1];
                childB = next;
            } while (next >= 0);

            this.indices[this.indexCount++] = right;
            return;
        }

        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = node;
        this.indices[this.indexCount++] = right;
    }

    private void StripBackward32(int node, int left, int right)
    {
        int childA = this.shadowDown[node | 3];
        int childB = this.shadowDown[node | 2];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.StripForward23(childA, node, left);
            this.StripClosed01(childB, node, right);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            this.StripChainHigh(childA);
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = right;
            return;
        }

        if (childB >= 0)
        {
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            int next;
            do
            {
                this.indices[this.indexCount++] = childB >> 2;
                if ((childB = this.shadowDown[childB | 1]) < 0)
                {
                    this.indices[this.indexCount++] = node;
                    break;
                }

                this.indices[this.indexCount++] = node = childB >> 2;
                next = this.shadowDown[childB | 2];
                childB = next;
            } while (next >= 0);

            this.indices[this.indexCount++] = right;
            return;
        }

        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = node;
        this.indices[this.indexCount++] = right;
    }

    private void StripClosed01(int node, int left, int right)
    {
        int childA = this.shadowDown[node];
        int childB = this.shadowDown[node | 1];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.StripForward10(childA, node, left);
            this.StripBackward32(childB, node, right);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            this.StripChainLow(childA);
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = right;
            return;
        }

        if (childB >= 0)
        {
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            while (true)
            {
                this.indices[this.indexCount++] = childB >> 2;
                if ((childA = this.shadowDown[childB | 2]) < 0) { break; }
                this.indices[this.indexCount++] = childA >> 2;
                if ((childA = this.shadowDown[childA | 1]) < 0)
                {
                    this.indices[this.indexCount++] = childB >> 2;
                    break;
                }

                childB = childA;
            }

            this.indices[this.indexCount++] = right;
            return;
        }

        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = node;
        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = right;
    }

    private void StripClosed10(int node, int left, int right)
    {
        int childA = this.shadowDown[node | 1];
        int childB = this.shadowDown[node];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.StripForward23(childA, node, left);
            this.StripBackward01(childB, node, right);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            this.StripChainHigh(childA);
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = right;
            return;
        }

        if (childB >= 0)
        {
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            while (true)
            {
                this.indices[this.indexCount++] = childB >> 2;
                if ((childA = this.shadowDown[childB | 1]) < 0) { break; }
                this.indices[this.indexCount++] = childA >> 2;
                if ((childA = this.shadowDown[childA | 2]) < 0)
                {
                    this.indices[this.indexCount++] = childB >> 2;
                    break;
                }

                childB = childA;
            }

            this.indices[this.indexCount++] = right;
            return;
        }

        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = node;
        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = right;
    }

    private void StripClosed23(int node, int left, int right)
    {
        int childA = this.shadowDown[node | 2];
        int childB = this.shadowDown[node | 3];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.StripForward10(childA, node, left);
            this.StripBackward32(childB, node, right);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            this.StripChainLow(childA);
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = right;
            return;
        }

        if (childB >= 0)
        {
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            while (true)
            {
                this.indices[this.indexCount++] = childB >> 2;
                if ((childA = this.shadowDown[childB | 2]) < 0) { break; }
                this.indices[this.indexCount++] = childA >> 2;
                if ((childA = this.shadowDown[childA | 1]) < 0)
                {
                    this.indices[this.indexCount++] = childB >> 2;
                    break;
                }

                childB = childA;
            }

            this.indices[this.indexCount++] = right;
            return;
        }

        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = node;
        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = right;
    }

    private void StripClosed32(int node, int left, int right)
    {
        int childA = this.shadowDown[node | 3];
        int childB = this.shadowDown[node | 2];
        node >>= 2;
        if ((childA | childB) >= 0)
        {
            this.StripForward23(childA, node, left);
            this.StripBackward01(childB, node, right);
            return;
        }

        if (this.indexCount > this.indexLimit) { return; }
        if (childA >= 0)
        {
            this.StripChainHigh(childA);
            this.indices[this.indexCount++] = node;
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = right;
            return;
        }

        if (childB >= 0)
        {
            this.indices[this.indexCount++] = left;
            this.indices[this.indexCount++] = node;
            while (true)
            {
                this.indices[this.indexCount++] = childB >> 2;
                if ((childA = this.shadowDown[childB | 1]) < 0) { break; }
                this.indices[this.indexCount++] = childA >> 2;
                if ((childA = this.shadowDown[childA | 2]) < 0)
                {
                    this.indices[this.indexCount++] = childB >> 2;
                    break;
                }

                childB = childA;
            }

            this.indices[this.indexCount++] = right;
            return;
        }

        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = node;
        this.indices[this.indexCount++] = left;
        this.indices[this.indexCount++] = right;
    }

    private void PackedLeft(int child, int node, int edge, int center, int apex)
    {
        int code;
        if (child >= 0)
        {
            int sibling = this.shadowDown[node | 1];
            if (sibling >= 0)
            {
                int grandChild = this.shadowDown[child | 0];
                if (grandChild >= 0)
                {
                    this.PackedRight(grandChild, sibling, node, edge, apex);
                    this.PackedLeft(grandChild, child, node, edge, center);
                    return;
                }
            }
        }

        if (this.indexCount > this.indexLimit) { return; }
        code = 24;
        // Bits 2 and 4 record how edge, node and center link through shadowDown, and DecodePacked
        // reads them back as the child and grandchild slots.
        if (this.shadowDown[edge | 2] == node)
        {
            code |= 2;
            if (this.shadowDown[center | 3] == edge)
            {
                code |= 4;
            }
        }
        else if (this.shadowDown[center | 2] == edge)
        {
            code |= 4;
        }

        if (this.flipped)
        {
            code |= 32;
        }

        // center is scaled by four, so center << 4 puts the plain index at bit 6. Example: vertex
        // 5 arrives as 20 and becomes 320.
        code |= center << 4;
        this.indices[this.indexCount++] = code;
    }

    private void PackedRight(int child, int node, int edge, int center, int apex)
    {
        int code;
        if (child >= 0)
        {
            int sibling = this.shadowDown[node | 2];
            if (sibling >= 0)
            {
                int grandChild = this.shadowDown[child | 3];
                if (grandChild >= 0)
                {
                    this.PackedLeft(grandChild, sibling, node, edge, apex);
                    this.PackedRight(grandChild, child, node, edge, center);
                    return;
                }
            }
        }

        if (this.indexCount > this.indexLimit) { return; }
        code = 25;
        if (this.shadowDown[edge | 3] == node)
        {
            code |= 2;
            if (this.shadowDown[center | 3] == edge)
            {
                code |= 4;
            }
        }
        else if (this.shadowDown[center | 2] == edge)
        {
            code |= 4;
        }

        if (this.flipped)
        {
            code |= 32;
        }

        code |= center << 4;
        this.indices[this.indexCount++] = code;
    }

    [HotPath]
    private int GetShadowUpA(int node)
    {
        return this.shadowUpA[node];
    }

    [HotPath]
    private int GetChild(int node, int slot)
    {
        return this.shadowDown[node << 2 | slot] >> 2;
    }

    [HotPath]
    private int GetShadowUpG(int node)
    {
        return this.shadowUpG[node];
    }
}
