/*
 * Describes one drawable range of a vertex or index stream: a topology, a start and a count of
 * elements, whether the elements are read through an index array, and a base vertex added to each
 * index read. Factories build the common cases. GetLineSegments, GetPointIndices and GetTriangles
 * expand a range into index pairs, single indices or index triples, and return null when the
 * topology or input does not fit. CompareTo, Equals and GetHashCode use the same five fields,
 * MergeWith joins touching list ranges, and ApplyTo issues the draw on an IGridState.
 */
using System;

/// <summary>
/// Define a primitives region within the stream. E.g. (LineList, 0, 20, true);
/// </summary>
[TestHook]
[Flag]
[Inline]
internal struct PrimitiveRange : System.IEquatable<PrimitiveRange>, System.IComparable<PrimitiveRange>
{
    /// <summary>
    /// A non-indexed PointList with count 0. MergeWith returns it to mean that no merge was
    /// possible, and ApplyTo draws nothing for it.
    /// </summary>
    public static readonly PrimitiveRange Empty = new PrimitiveRange(LayoutMode.PointList, 0, 0, false);

    /// <summary>
    /// Number of vertices or indices covered, not of primitives: a LineList with Count 6 yields 3
    /// segments.
    /// </summary>
    public readonly int Count;
    public readonly int Start;
    /// <summary>
    /// When true, Start and Count address the indices array and BaseVertex is added to every index
    /// read from it.
    /// </summary>
    public readonly bool Indexed;
    public readonly LayoutMode Topology;
    /// <summary>
    /// Always 0 for non-indexed ranges, because the constructor discards the argument in that case.
    /// </summary>
    public readonly int BaseVertex;

    /// <summary>
    /// True for both list and strip line topologies.
    /// </summary>
    public bool IsLine => this.Topology == LayoutMode.LineList || this.Topology == LayoutMode.LineStrip;
    public bool IsTriangle => this.Topology == LayoutMode.TriangleList || this.Topology == LayoutMode.TriangleStrip;

    /// <summary>
    /// Non-indexed LineList starting at vertex start.
    /// </summary>
    [HotPath]
    [Factory]
    public static PrimitiveRange Lines(int start, int count) => new PrimitiveRange(LayoutMode.LineList, start, count, false);

    /// <summary>
    /// Indexed variants keep baseVertex; the non-indexed factories have no such parameter.
    /// </summary>
    [HotPath]
    [Factory]
    public static PrimitiveRange IndexedLines(int start, int count, int baseVertex = 0) => new PrimitiveRange(LayoutMode.LineList, start, count, true, baseVertex);

    [HotPath]
    [Factory]
    public static PrimitiveRange Points(int start, int count) => new PrimitiveRange(LayoutMode.PointList, start, count, false);

    [HotPath]
    [Factory]
    public static PrimitiveRange IndexedTriangles(int start, int count, int baseVertex = 0) => new PrimitiveRange(LayoutMode.TriangleList, start, count, true, baseVertex);

    /// <summary>
    /// Non-indexed only; an indexed strip needs the constructor.
    /// </summary>
    [HotPath][Factory]
    public static PrimitiveRange TriangleStrip(int start, int count) => new PrimitiveRange(LayoutMode.TriangleStrip, start, count, false);

    /// <summary>
    /// Discarding baseVertex when indexed is false makes two non-indexed ranges that differ only in
    /// it equal and equal in order.
    /// </summary>
    public PrimitiveRange(LayoutMode topology, int start, int count, bool indexed, int baseVertex = 0)
    {
        this.Topology = topology;
        this.Start = start;
        this.Count = count;
        this.Indexed = indexed;
        this.BaseVertex = indexed ? baseVertex : 0;
    }

    /// <summary>
    /// Maps a topology to the name that ToString prints; values not listed give "?".
    /// </summary>
    [HotPath]
    public static string TopologyName(LayoutMode topology)
    {
        switch (topology)
        {
            case LayoutMode.LineList:
                return "line_list";
            case LayoutMode.LineStrip:
                return "line_strip";
            case LayoutMode.PointList:
                return "point_list";
            case LayoutMode.TriangleList:
                return "triangle_list";
            case LayoutMode.TriangleStrip:
                return "triangle_strip";
            default:
                return "?";
        }
    }

    /// <summary>
    /// Returns null when Count is below 2, when an indexed range gets no indices, or when the
    /// topology is not a line type.
    /// </summary>
    public Size2[] GetLineSegments([ArrayParam] int[] indices)
    {
        if (this.Count < 2 || this.Indexed && indices == null)
        {
            return null;
        }

        switch (this.Topology)
        {
            case LayoutMode.LineStrip:
                {
                    // A strip of Count elements yields Count - 1 segments joining neighbours.
                    var x1 = new Size2[this.Count - 1];

                    if (this.Indexed)
                    {
                        int prev1 = indices[this.Start] + this.BaseVertex;

                        for (int i = 1; i < this.Count; ++i)
                        {
                            var idx1 = indices[this.Start + i] + this.BaseVertex;

                            // A repeated index makes a zero-length segment, which is skipped and
                            // leaves a default Size2 in its slot. For indices 5, 7, 7, 9 this
                            // gives (5,7), default, (7,9).
                            if (prev1 != idx1)
                            {
                                x1[i - 1] = new Size2(prev1, idx1);
                            }

                            prev1 = idx1;
                        }
                    }
                    else
                    {
                        int prev2 = this.Start;

                        for (int i = 1; i < this.Count; ++i)
                        {
                            int indx = this.Start + i;
                            x1[i - 1] = new Size2(prev2, indx);
                            prev2 = indx;
                        }
                    }

                    return x1;
                }
            case LayoutMode.LineList:
                {
                    // Count / 2 segments. An odd trailing element is ignored, and i = 1, 3, 5
                    // fills slots 0, 1, 2: Start 10 with Count 5 gives (10,11) and (12,13).
                    var x2 = new Size2[this.Count / 2];

                    if (this.Indexed)
                    {
                        for (int i = 1; i < this.Count; i += 2)
                        {
                            var idx2 = indices[this.Start + i - 1] + this.BaseVertex;
                            var d1 = indices[this.Start + i] + this.BaseVertex;

                            // As with strips, a pair with the same index twice leaves a default
                            // entry in place of a segment.
                            if (idx2 != d1)
                            {
                                x2[i / 2] = new Size2(idx2, d1);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 1; i < this.Count; i += 2)
                        {
                            x2[i / 2] = new Size2(this.Start + i - 1, this.Start + i);
                        }
                    }

                    return x2;
                }
            default:
                {
                    return null;
                }
        }
    }

    /// <summary>
    /// Only PointList ranges expand; other topologies, an empty range, or an indexed range without
    /// indices give null.
    /// </summary>
    public int[] GetPointIndices([ArrayParam] int[] indices)
    {
        if (this.Count < 1 || this.Indexed && indices == null)
        {
            return null;
        }

        switch (this.Topology)
        {
            case LayoutMode.PointList:
                {
                    var points = new int[this.Count];

                    if (this.Indexed)
                    {
                        for (int i = 0; i < this.Count; i++)
                        {
                            points[i] = indices[this.Start + i] + this.BaseVertex;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < this.Count; i++)
                        {
                            points[i] = this.Start + i;
                        }
                    }

                    return points;
                }
            default:
                {
                    return null;
                }
        }
    }

    /// <summary>
    /// Returns null when Count is below 3, when an indexed range gets no indices, or when the
    /// topology is not a triangle type.
    /// </summary>
    public Edge[] GetTriangles([ArrayParam] int[] indices)
    {
        if (this.Count < 3 || this.Indexed && indices == null)
        {
            return null;
        }

        switch (this.Topology)
        {
            case LayoutMode.TriangleStrip:
                {
                    // A strip of Count elements yields Count - 2 triangles, one per element after
                    // the first two.
                    var x3 = new Edge[this.Count - 2];

                    if (this.Indexed)
                    {
                        int v1 = indices[this.Start] + this.BaseVertex;
                        int prev1 = indices[this.Start + 1] + this.BaseVertex;

                        for (int i = 2; i < this.Count; i++)
                        {
                            var farthest = indices[this.Start + i] + this.BaseVertex;
                            // Odd positions reverse the vertex order so that triangles alternate
                            // in winding the way strips require. Non-indexed, Start 0, Count 5
                            // gives (0,1,2), (3,2,1), (2,3,4). Unlike lines, repeated indices are
                            // kept.
                            x3[i - 2] = (i & 1) == 0 ? new Edge(v1, prev1, farthest) : new Edge(farthest,
                                prev1, v1);
                            v1 = prev1;
                            prev1 = farthest;
                        }
                    }
                    else
                    {
                        int v2 = this.Start;
                        int prev2 = this.Start + 1;

                        for (int i = 2; i < this.Count; i++)
                        {
                            int farthest = this.Start + i;
                            x3[i - 2] = (i & 1) == 0 ? new Edge(v2, prev2, farthest) : new Edge(farthest,
                                prev2, v2);
                            v2 = prev2;
                            prev2 = farthest;
                        }
                    }

                    return x3;
                }
            case LayoutMode.TriangleList:
                {
                    // Count / 3 triangles. Leftover elements are ignored, and i = 2, 5, 8 fills
                    // slots 0, 1, 2.
                    var x4 = new Edge[this.Count / 3];

                    if (this.Indexed)
                    {
                        for (int i = 2; i < this.Count; i += 3)
                        {
                            var a2 = indices[this.Start + i - 2] + this.BaseVertex;
                            var a3 = indices[this.Start + i - 1] + this.BaseVertex;
                            var a4 = indices[this.Start + i] + this.BaseVertex;
                            x4[i / 3] = new Edge(a2, a3, a4);
                        }
                    }
                    else
                    {
                        for (int i = 2; i < this.Count; i += 3)
                        {
                            x4[i / 3] = new Edge(this.Start + i - 2, this.Start + i - 1,
                                this.Start + i);
                        }
                    }

                    return x4;
                }
            default:
                {
                    return null;
                }
        }
    }

    /// <summary>
    /// Orders indexed ranges before non-indexed ones, then by BaseVertex, by the topology's integer
    /// value, by Start and finally by Count. Ranges that Equals treats as equal compare as 0.
    /// </summary>
    public int CompareTo(PrimitiveRange other)
    {
        if (this.Indexed != other.Indexed)
        {
            return this.Indexed ? -1 : 1;
        }
        else
        {
            int result;

            if ((result = ArrayUtil.IntCompare(this.BaseVertex, other.BaseVertex)) != 0)
            {
                return result;
            }
            else if ((result = ArrayUtil.IntCompare((int)this.Topology, (int)other.Topology)) != 0)
            {
                return result;
            }
            else if ((result = ArrayUtil.IntCompare(this.Start, other.Start)) != 0)
            {
                return result;
            }
            else if ((result = ArrayUtil.IntCompare(this.Count, other.Count)) != 0)
            {
                return result;
            }
            else
            {
                return 0;
            }
        }
    }

    public bool Equals(PrimitiveRange other) => this.Count == other.Count && this.Start == other.Start && this.Indexed ==
        other.Indexed && this.Topology == other.Topology && this.BaseVertex == other.BaseVertex;

    /// <summary>
    /// Mixes the same five fields that Equals compares, starting from a fixed seed.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = HashCodeCombiner.MixInt(this.Count, 1811353517);
        hash = HashCodeCombiner.MixInt(this.Start, hash);
        hash = HashCodeCombiner.MixInt(this.Indexed ? 0 : 1, hash);
        hash = HashCodeCombiner.MixInt((int)this.Topology, hash);
        hash = HashCodeCombiner.MixInt(this.BaseVertex, hash);
        return hash;
    }

    /// <summary>
    /// Joins two ranges only when other begins exactly where this one ends and both share indexing,
    /// base vertex and a list topology. Strips are refused because joining them end to end would
    /// form extra primitives across the seam. Lines(0,4).MergeWith(Lines(4,6)) gives a LineList at
    /// 0 with count 10, while the reverse call returns Empty.
    /// </summary>
    [HotPath]
    public PrimitiveRange MergeWith(PrimitiveRange other)
    {
        if (this.Indexed != other.Indexed || this.BaseVertex != other.BaseVertex || this.Topology != other.Topology || this.Topology == LayoutMode.LineStrip ||
            this.Topology == LayoutMode.TriangleStrip || this.Start + this.Count != other.Start)
        {
            return Empty;
        }
        else
        {
            return new PrimitiveRange(this.Topology, this.Start, this.Count + other.Count, this.Indexed, this.BaseVertex);
        }
    }

    /// <summary>
    /// An empty range returns before touching the state, so even Mode stays unchanged.
    /// </summary>
    public void ApplyTo(IGridState state)
    {
        if (this.Count == 0)
        {
            return;
        }

        // Mode is set before the draw call so that the draw uses this range's topology.
        state.Mode = this.Topology;

        if (this.Indexed)
        {
            // Indexed ranges draw through the index buffer with their base vertex; non-indexed
            // ranges draw consecutive vertices.
            state.DrawIndices(this.Start, this.Count, this.BaseVertex);
            return;
        }

        state.DrawVertices(this.Start, this.Count);
    }

    /// <summary>
    /// Prints the half-open element range Start..Start + Count and the topology name, followed by
    /// "_indexed" for indexed ranges.
    /// </summary>
    public override string ToString()
    {
        // The base vertex is printed only when it is positive; otherwise the shorter format is
        // used.
        if (this.BaseVertex > 0)
        {
            return TextBuilder.CreateReader("[#..#)+# #@").AppendPart(this.Start, default(NumberStyle)).AppendItem((long)(this.Start + this.Count), default(NumberStyle)).AppendValue(
                this.BaseVertex, default(NumberStyle)).Append(TopologyName(this.Topology), null).njh(this.Indexed ? "_indexed" : "", null);
        }
        else
        {
            return TextBuilder.CreateWriter("[#..#) #@").AppendItem(this.Start, default(NumberStyle)).AppendValue((long)(this.Start + this.Count), default(NumberStyle)).Append(
                TopologyName(this.Topology), null).njh(this.Indexed ? "_indexed" : "", null);
        }
    }
}
