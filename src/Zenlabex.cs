using System;
using System.Collections.Generic;

internal sealed partial class MeshTree
{
    /// <summary>
    /// Per-node bit values read with Get(node, 0). Bits 0 and 1 (masks 1 and 2) are tested by
    /// IsRendered and IsMarked. Bits 3 to 6 (mask 120) come from 8 &lt;&lt; direction and from
    /// values of 120 or more. Bit 2 (mask 4) is set on ancestors by PropagateFlags and recomputed
    /// from the children by ApplyMarks. A null table makes every culling check pass.
    /// </summary>
    internal readonly IntHashTable Culling;
    /// <summary>
    /// Table written by SetFlags and SetMarks; when it is null, both calls do nothing.
    /// </summary>
    private readonly IntHashTable flagTable;
    /// <summary>
    /// Rows of five ints: a root node followed by the four values that GetCorners and GetAdjacent
    /// return for it; row face * 5 holds the root of that face.
    /// </summary>
    private readonly int[] meshFaces;
    /// <summary>
    /// Four slots per node, addressed as node &lt;&lt; 2 | slot. Stored values are slot keys in the
    /// same node &lt;&lt; 2 form, so &gt;&gt; 2 recovers a node index and a value can be OR-ed with
    /// 0..3 to index again.
    /// </summary>
    private readonly int[] shadowDown;
    /// <summary>
    /// Per-node value returned as the fourth corner by GetCorners and as kind 2 by GetAdjacent.
    /// </summary>
    private readonly int[] shadowUpA;
    /// <summary>
    /// Packed per node. The arithmetic shift &gt;&gt; 29 yields the level, bit 28 makes GetParent
    /// report no parent, and masking with -1879048193 (0x8FFFFFFF) clears bits 28 to 30 to leave
    /// the parent. Bit 31 survives the mask, so a negative stored value still reads as no parent.
    /// </summary>
    private readonly int[] shadowUpG;

    /// <summary>
    /// Projects the W, Y and Z vertices onto the face at scale 1 &lt;&lt; 30 and packs three tests
    /// into 0..7: +4 if W.X &gt;= Z.X, +2 if W.Y &gt;= Z.Y, +1 if W.Y != Y.Y. For example, W=(0,0),
    /// Z=(5,5) and Y.Y=0 give 0; the X corner is not used.
    /// </summary>
    [HotPath]
    public static int CompareCorners(IntVector4 corners, IntVec3 vertices, Orientation face = Orientation.NegativeZ)
    {
        CubeCoord w = CubemapMath.IntVectorToFaceCoord(vertices.GetVec3(corners.W), face, 1073741824);
        CubeCoord y = CubemapMath.IntVectorToFaceCoord(vertices.GetVec3(corners.Y), face, 1073741824);
        CubeCoord z = CubemapMath.IntVectorToFaceCoord(vertices.GetVec3(corners.Z), face, 1073741824);
        if (w.X < z.X)
        {
            if (w.Y < z.Y)
            {
                if (w.Y == y.Y)
                    return 0;
                return 1;
            }
            if (w.Y == y.Y)
                return 2;
            return 3;
        }
        if (w.Y < z.Y)
        {
            if (w.Y == y.Y)
                return 4;
            return 5;
        }
        if (w.Y == y.Y)
            return 6;
        return 7;
    }

    /// <summary>
    /// Returns the same instance when both tables are already the current references. Otherwise it
    /// builds a tree that shares the topology arrays and holds only the new tables, so the marks of
    /// the two trees stay separate.
    /// </summary>
    public MeshTree WithBuffers(MeshMarks culling, MeshMarks flags = null)
    {
        IntHashTable cullingBits = culling == null ? null : culling.Bits;
        IntHashTable flagBits = flags == null ? null : flags.Bits;
        if (ReferenceEquals(Culling, cullingBits) && ReferenceEquals(flagTable, flagBits))
            return this;
        return new MeshTree(meshFaces, shadowDown, shadowUpG, shadowUpA, cullingBits, flagBits);
    }

    /// <summary>
    /// Two-step lookup: bit 1 of direction picks slot 0 or 2 of the node, and bit 0 picks the slot
    /// inside the resulting link. For example, direction 3 reads slot node*4+2, then child|1.
    /// Returns -2 when there is no node or link, and -1 when culling has bit 8 &lt;&lt; direction
    /// set on the node.
    /// </summary>
    [HotPath]
    public int FindNeighbor(int node, int direction)
    {
        if (node < 0)
            return -2;
        // Direction 0..3 maps to bits 3..6 (8, 16, 32, 64), the same bits as mask 120.
        if (Culling != null && (Culling.Get(node, 0) & 8 << direction) != 0)
            return -1;
        int child;
        if ((child = shadowDown[node << 2 | direction & 2]) < 0)
            return -2;
        if ((child = shadowDown[child | direction & 1]) < 0)
            return -2;
        return child >> 2;
    }

    /// <summary>
    /// Looks in all four parent slots for link nodes whose slots point back at this node's key.
    /// Slots 0 and 2 of the parent are compared against link slots 0 and 1; slots 1 and 3 against
    /// link slots 2 and 3. A later match overwrites an earlier one. If either corner is missing,
    /// the node is looked up among the meshFaces rows. When neither lookup finds it, the method
    /// writes a diagnostic dump and returns default(IntVector4).
    /// </summary>
    [HotPath]
    public IntVector4 GetCorners(int node)
    {
        if (node < 0)
            return new IntVector4(-2, -2, -2, -2);
        int key, first, second;
        // Parent index with bits 28 to 30 cleared; it is negative when the node has none.
        int parent = shadowUpG[node] & -1879048193;
        key = node << 2;
        first = -1;
        second = -1;
        int parentKey = parent << 2;
        int link;
        if (parent >= 0 && (link = shadowDown[parentKey | 0]) >= 0)
        {
            if (shadowDown[link | 0] == key)
                first = link >> 2;
            if (shadowDown[link | 1] == key)
                second = link >> 2;
        }
        if (parent >= 0 && (link = shadowDown[parentKey | 1]) >= 0)
        {
            if (shadowDown[link | 2] == key)
                first = link >> 2;
            if (shadowDown[link | 3] == key)
                second = link >> 2;
        }
        if (parent >= 0 && (link = shadowDown[parentKey | 2]) >= 0)
        {
            if (shadowDown[link | 0] == key)
                first = link >> 2;
            if (shadowDown[link | 1] == key)
                second = link >> 2;
        }
        if (parent >= 0 && (link = shadowDown[parentKey | 3]) >= 0)
        {
            if (shadowDown[link | 2] == key)
                first = link >> 2;
            if (shadowDown[link | 3] == key)
                second = link >> 2;
        }
        // Corner order is (first, second, parent, shadowUpA value).
        if (first >= 0 && second >= 0)
            return new IntVector4(first, second, parent, shadowUpA[node]);
        // The fallback for roots, which have no parent links; rows advance by five and compare the
        // leading node.
        for (int i = 0; i < meshFaces.Length; i += 5)
        {
            if (meshFaces[i] == node)
                return new IntVector4(meshFaces[i + 1], meshFaces[i + 2], meshFaces[i + 3], meshFaces[i + 4]);
        }
        // The exception is raised and caught on the spot so that its Info can be written into the
        // dump.
        try
        {
            throw TinmanException.Create("MeshTree.GetCorners", null, null);
        }
        catch (TinmanException error)
        {
            FilePath path;
            try
            {
                // The dump holds all four topology arrays plus the node that failed, which is
                // enough to replay the lookup.
                ErrorDump dump = ErrorDump.Create("4BE216F8-170D-42F7-9408-A23456B96DB3");
                dump.BeginSection("TinmanError").WriteString(error.Info.ToString());
                dump.BeginSection("shadowDown").WriteInt32Array(shadowDown);
                dump.BeginSection("shadowUpA").WriteInt32Array(shadowUpA);
                dump.BeginSection("shadowUpG").WriteInt32Array(shadowUpG);
                dump.BeginSection("meshFaces").WriteInt32Array(meshFaces);
                dump.BeginSection("sector").WriteInt32(node);
                path = dump.WriteDumpFile(((TinmanModule)TerrainCacheConfig.Instance).SettingsDirectory);
            }
            catch (TinmanException inner)
            {
                // If the dump cannot be written, only ReportImpossible runs, and the ordinary
                // Report with a path is skipped.
                TinmanException.ReportImpossible("MeshTree.GetCorners", inner);
                return default(IntVector4);
            }
            TinmanException.Report("MeshTree.GetCorners", path.ToString());
        }
        return default(IntVector4);
    }

    /// <summary>
    /// Single-step lookup in which direction indexes the slot directly. Without culling it returns
    /// the neighbor or -2. With culling, a missing neighbor gives -1 when bit 8 &lt;&lt; direction
    /// is set on the node, otherwise -2. An existing neighbor whose culling value is 120 or more
    /// gives -1.
    /// </summary>
    [HotPath]
    public int FindVisibleNeighbor(int node, int direction)
    {
        if (node < 0)
            return -2;
        // The arithmetic shift keeps an empty (negative) slot negative.
        int neighbor = shadowDown[node << 2 | direction] >> 2;
        if (Culling == null)
        {
            if (neighbor >= 0)
                return neighbor;
            return -2;
        }
        if (neighbor < 0)
        {
            if ((Culling.Get(node, 0) & 8 << direction) == 0)
                return -2;
            return -1;
        }
        if (Culling.Get(neighbor, 0) >= 120)
            return -1;
        return neighbor;
    }

    /// <summary>
    /// Unfiltered slot read that ignores culling; a negative node yields -1 rather than the -2 used
    /// by the other lookups.
    /// </summary>
    [HotPath]
    public int GetNeighborRaw(int node, int direction)
    {
        if (node >= 0)
            return shadowDown[node << 2 | direction] >> 2;
        return -1;
    }

    [HotPath]
    public int GetLevel(int node)
    {
        // The arithmetic shift takes the top three bits; a node with bit 31 set reads as a
        // negative level.
        if (node >= 0)
            return shadowUpG[node] >> 29;
        return 0;
    }

    [HotPath]
    public int GetParent(int node)
    {
        if (node < 0)
            return -2;
        int parent = shadowUpG[node];
        // Bit 28 hides the parent even when the other bits hold an index.
        if ((parent & 268435456) != 0)
            return -2;
        parent &= -1879048193;
        return parent;
    }

    [HotPath]
    public int GetFaceRoot(Orientation face)
    {
        int root;
        // The uint cast makes negative faces fail the same test as faces above 5.
        if ((uint)face <= 5u)
        {
            root = meshFaces[(int)face * 5];
        }
        else
        {
            TinmanException.ReportUnknownItem("MeshTree.GetRoot", "CubemapFace", (int)face);
            // Unknown faces return 0, not -2.
            return 0;
        }
        if (root >= 0)
        {
            // A root is returned only when culling is absent or its value is below 120.
            if (Culling == null || Culling.Get(root, 0) < 120)
                return root;
        }
        return -2;
    }

    /// <summary>
    /// Kind 0 and kind 1 find the link node whose slot 0 or 2 (kind 0) or slot 1 or 3 (kind 1)
    /// points at this node. Unlike GetCorners, the first match wins. Kind 3 returns the masked
    /// parent, kind 2 the shadowUpA value, and any other kind -2.
    /// </summary>
    [HotPath]
    public int GetAdjacent(int node, int kind)
    {
        if (node < 0)
            return -2;
        switch (kind)
        {
            case 0:
                {
                    int key = node << 2;
                    int parent;
                    if ((parent = shadowUpG[node] & -1879048193) >= 0)
                    {
                        parent <<= 2;
                        int link;
                        if ((link = shadowDown[parent | 0]) >= 0 && shadowDown[link | 0] == key)
                            return link >> 2;
                        if ((link = shadowDown[parent | 1]) >= 0 && shadowDown[link | 2] == key)
                            return link >> 2;
                        if ((link = shadowDown[parent | 2]) >= 0 && shadowDown[link | 0] == key)
                            return link >> 2;
                        if ((link = shadowDown[parent | 3]) >= 0 && shadowDown[link | 2] == key)
                            return link >> 2;
                    }
                    break;
                }
            case 1:
                {
                    int key = node << 2;
                    int parent;
                    if ((parent = shadowUpG[node] & -1879048193) >= 0)
                    {
                        parent <<= 2;
                        int link;
                        if ((link = shadowDown[parent | 0]) >= 0 && shadowDown[link | 1] == key)
                            return link >> 2;
                        if ((link = shadowDown[parent | 1]) >= 0 && shadowDown[link | 3] == key)
                            return link >> 2;
                        if ((link = shadowDown[parent | 2]) >= 0 && shadowDown[link | 1] == key)
                            return link >> 2;
                        if ((link = shadowDown[parent | 3]) >= 0 && shadowDown[link | 3] == key)
                            return link >> 2;
                    }
                    break;
                }
            case 3:
                {
                    int parent;
                    if ((parent = shadowUpG[node] & -1879048193) >= 0)
                        return parent;
                    return -2;
                }
            case 2:
                return shadowUpA[node];
            default:
                return -2;
        }
        // Reached only for kinds 0 and 1 when no parent link matched; it reads the root's row in
        // meshFaces.
        for (int i = 0; i < meshFaces.Length; i += 5)
        {
            if (meshFaces[i] == node)
            {
                switch (kind)
                {
                    case 0:
                        return meshFaces[i + 1];
                    case 1:
                        return meshFaces[i + 2];
                    case 3:
                        return meshFaces[i + 3];
                    case 2:
                        return meshFaces[i + 4];
                }
            }
        }
        return -2;
    }

    public bool HasAnyFlag(int node)
    {
        // True when bit 0 or bit 1 is set; always false without a culling table.
        return Culling != null && (Culling.Get(node, 0) & 3) != 0;
    }

    public bool IsRendered(int node)
    {
        return Culling != null && (Culling.Get(node, 0) & 1) != 0;
    }

    public bool IsMarked(int node)
    {
        return Culling != null && (Culling.Get(node, 0) & 2) != 0;
    }

    /// <summary>
    /// True when the first adjacent's slot 0, or the second adjacent's slot 3, points back at this
    /// node's key.
    /// </summary>
    [HotPath]
    public bool HasLink(int node)
    {
        if (node < 0)
            return false;
        int first = GetAdjacent(node, 0);
        if (first >= 0 && shadowDown[first << 2 | 0] == node << 2)
            return true;
        int second = GetAdjacent(node, 1);
        if (second >= 0 && shadowDown[second << 2 | 3] == node << 2)
            return true;
        return false;
    }

    public bool IsFree(int node)
    {
        // Free means culling is absent or bits 2 to 6 (mask 124) are all clear.
        return Culling == null || (Culling.Get(node, 0) & 124) == 0;
    }

    public void SetFlags(int node, int flags = 15)
    {
        // Only the low four bits are kept; they map to direction bits 3 to 6 in PropagateFlags.
        if ((flags &= 15) == 0)
            return;
        if (flagTable == null || node < 0)
            return;
        PropagateFlags(node, flags, flagTable);
    }

    public void MarkFaces(MeshMarks marks)
    {
        if (Culling == null)
            return;
        // Applies the marks to the tree of each of the six face roots, with force off so that only
        // nodes already in Culling are kept.
        for (int face = 0; face < 6; face++)
        {
            int root;
            if ((root = meshFaces[face * 5]) >= 0)
                ApplyMarks(root, false, marks.Bits);
        }
    }

    public void SetMarks(int node)
    {
        if (flagTable == null || node < 0)
            return;
        MarkNode(node, flagTable);
    }

    /// <summary>
    /// Walks the raw key and value arrays of the marks table. Entries with key 0 are skipped, and
    /// the rest need value bit 0 set; each node index is recovered as key - 1 and marked in
    /// Culling.
    /// </summary>
    public void MarkVisible(MeshMarks marks)
    {
        IntHashTable culling;
        if ((culling = Culling) == null)
            return;
        for (int count = marks.Bits.Keys.Length, i = 0; i < count; i++)
        {
            int key;
            if ((key = marks.Bits.Keys[i]) != 0 && (marks.Bits.Values[i] & 1) == 1)
                MarkNode(key - 1, culling);
        }
    }

    /// <summary>
    /// Stores the array and table references as given; several trees from WithBuffers share the
    /// same topology arrays.
    /// </summary>
    internal MeshTree(int[] meshFaces, int[] shadowDown, int[] shadowUpG, int[] shadowUpA, IntHashTable culling = null, IntHashTable flagTable = null)
    {
        this.meshFaces = meshFaces;
        this.shadowDown = shadowDown;
        this.shadowUpG = shadowUpG;
        this.shadowUpA = shadowUpA;
        Culling = culling;
        this.flagTable = flagTable;
    }

    /// <summary>
    /// Sets the flags as bits 3 to 6 on the node, then walks up the parents. Each parent gets bit
    /// 2, plus 8 &lt;&lt; level of the child when the child's whole value is 120 or more. The walk
    /// stops at the first entry that already holds the bits. Example: flags 15 give 120, so the
    /// parent of a level-1 node receives 4 | 16.
    /// </summary>
    private void PropagateFlags(int node, int flags, IntHashTable table)
    {
        int slot = table.Touch(node, 0);
        int bits = flags << 3;
        // Nothing to add, so the ancestors are already up to date.
        if ((table.Values[slot] & bits) == bits)
            return;
        bits = table.Values[slot] |= bits;
        int parent;
        for (; (parent = GetParent(node)) >= 0; node = parent)
        {
            // The value tested is the full value just stored on the current node, not the masked
            // flags.
            bits = bits < 120 ? 4 : 4 | 8 << GetLevel(node);
            slot = table.Touch(parent, 0);
            if ((table.Values[slot] & bits) == bits)
                return;
            bits = table.Values[slot] |= bits;
        }
    }

    /// <summary>
    /// Clears bits 2 to 6 of a node. It recurses only if bit 2 was set, because only then can
    /// descendants hold marks. Children are reached through node slots 0 and 2, and each link's
    /// slots 0 and 1 give the child keys. A node missing from Culling ends the descent.
    /// </summary>
    private void ClearSubtree(int node)
    {
        int slot;
        if (node < 0 || (slot = Culling.IndexOf(node)) < 0)
            return;
        int bits = Culling.Values[slot];
        Culling.Values[slot] &= -125;
        if ((bits & 4) == 0)
            return;
        node <<= 2;
        int child;
        if ((child = shadowDown[node | 0]) >= 0)
        {
            ClearSubtree(shadowDown[child | 0] >> 2);
            ClearSubtree(shadowDown[child | 1] >> 2);
        }
        if ((child = shadowDown[node | 2]) >= 0)
        {
            ClearSubtree(shadowDown[child | 0] >> 2);
            ClearSubtree(shadowDown[child | 1] >> 2);
        }
    }

    /// <summary>
    /// Intersects Culling with the source marks over a subtree and returns whether the node ends
    /// with a value of 4 or more. Nodes that are absent from the source, or below 4 there, have
    /// their subtree cleared. With force, the node is inserted and given bits 3 to 6. A source
    /// value of 120 or more keeps the node and its subtree as they are.
    /// </summary>
    private bool ApplyMarks(int node, bool force, IntHashTable source)
    {
        if (node < 0)
            return false;
        int current, marked, slot;
        if ((slot = source.IndexOf(node)) < 0 || (marked = source.Values[slot]) < 4)
        {
            ClearSubtree(node);
            return false;
        }
        if (force)
        {
            slot = Culling.Touch(node, 0);
            Culling.Values[slot] |= 120;
        }
        else if ((slot = Culling.IndexOf(node)) < 0)
        {
            return false;
        }
        current = Culling.Values[slot];
        if (current < 4)
            return false;
        if (marked >= 120)
            return true;
        // A fully culled node forces its children into the table so that they can receive the
        // narrower marks.
        if (current >= 120)
            force = true;
        // The mask (marked & 120) | ~120 keeps every bit outside 3..6 and only those of bits 3..6
        // that the source also has. Example: current 124 and marked 12 leave 12.
        Culling.Values[slot] &= marked & 120 | -121;
        int child;
        bool any = false;
        node <<= 2;
        if ((child = shadowDown[node | 0]) >= 0)
        {
            any |= ApplyMarks(shadowDown[child | 0] >> 2, force, source);
            any |= ApplyMarks(shadowDown[child | 1] >> 2, force, source);
        }
        if ((child = shadowDown[node | 2]) >= 0)
        {
            any |= ApplyMarks(shadowDown[child | 0] >> 2, force, source);
            any |= ApplyMarks(shadowDown[child | 1] >> 2, force, source);
        }
        // The slot is fetched again instead of reusing the earlier one, since the recursive calls
        // can insert nodes through Touch.
        slot = Culling.IndexOf(node >> 2);
        // Bit 2 now records exactly whether any child survived.
        if (any)
            Culling.Values[slot] |= 4;
        else
            Culling.Values[slot] &= -5;
        return Culling.Values[slot] >= 4;
    }

    /// <summary>
    /// Sets bit 0 on the node and bit 1 on ancestors up to the first one that already has bit 1. A
    /// node that already has bit 0 returns at once, on the assumption that its ancestors were
    /// marked then.
    /// </summary>
    private void MarkNode(int node, IntHashTable table)
    {
        int slot = table.Touch(node, 0);
        if ((table.Values[slot] & 1) != 0)
            return;
        table.Values[slot] |= 1;
        while ((node = GetParent(node)) >= 0)
        {
            slot = table.Touch(node, 0);
            if ((table.Values[slot] & 2) != 0)
                break;
            table.Values[slot] |= 2;
        }
    }
}

/// <summary>
/// Holds a node-to-bits table that is handed to MeshTree.WithBuffers, MarkFaces and MarkVisible.
/// </summary>
internal sealed class MeshMarks
{
    internal readonly IntHashTable Bits;

    public MeshMarks()
    {
        Bits = new IntHashTable(0);
    }

    public void CopyFrom(MeshMarks source = null)
    {
        // Clears first, so a null source leaves the table empty and a non-null one replaces the
        // contents.
        Bits.Clear();
        if (source != null)
            Bits.AddAll(source.Bits);
    }
}

/// <summary>
/// Exposes only the cell size stored at construction.
/// </summary>
internal sealed class CubeGrid<TProbe, TStepper> : IAllocator where TProbe : struct, IRangeProbe where TStepper : struct, IOffsetStepper
{
    private readonly int cellSize;

    public int CellSize
    {
        get { return cellSize; }
    }
}

/// <summary>
/// Read-only list of CubeNode built from 11-byte records, with an index of the node that sits at
/// the centre of each of the six faces.
/// </summary>
internal sealed class CubeTable : ReadOnlyIndexedListBase<CubeNode>
{
    private readonly int[] faceNodes;
    private readonly int depth;
    private readonly CubeNode[] nodes;

    public override int Count
    {
        get { return nodes.Length; }
    }

    public static CubeTable CreateForQuality(SwitchState quality)
    {
        // On passes 1 to UnlockInt8s and any other state passes 2; the resulting bytes feed the
        // constructor.
        return new CubeTable(LicenceDomain.Instance.UnlockInt8s(quality == SwitchState.On ? 1 : 2));
    }

    public override CubeNode GetAt(int index)
    {
        return nodes[index];
    }

    public override IEnumerator<CubeNode> GetEnumerator()
    {
        return ArrayUtil2<CubeNode>.AsSequence(nodes, -1, null).GetEnumerator();
    }

    public int FaceIndex(Orientation face)
    {
        int index = (int)face;
        // Returns -1 for an out-of-range face or a face with no node.
        if (index < 0 || index >= faceNodes.Length || (index = faceNodes[(int)face]) < 0)
            return -1;
        return index;
    }

    public override int IndexOf(CubeNode node)
    {
        return ArrayUtil2<CubeNode>.IndexOf(node, nodes, null);
    }

    public override string ToString()
    {
        CharArrayBuilder text = new CharArrayBuilder(32);
        for (int i = 0; i < nodes.Length; i++)
        {
            // One line per node, "index = formatted node", with a bracketed face name for each
            // face that points to it.
            text.Append((long)i, NumberStyle.Decimal).Append(" = ").Append(nodes[i].Format(depth));
            for (int face = 0; face < faceNodes.Length; face++)
            {
                if (faceNodes[face] == i)
                    text.Append(" => [").Append(CubemapMath.FaceName((Orientation)face)).Append(']', 1);
            }
            text.Append('\n', 1);
        }
        return text.ToString();
    }

    /// <summary>
    /// Each record holds eight link or depth bytes decoded by Decode, followed by x, y, z
    /// coordinates. The coordinates are scaled so that the largest one maps to 1 &lt;&lt; 30. depth
    /// is log2(2^30 / scale) - 1; for example, scale 4 gives 2^28 and depth 27.
    /// </summary>
    internal CubeTable(sbyte[] data) : base(new Equality<CubeNode>(DefaultEquality<CubeNode>.Default))
    {
        nodes = new CubeNode[data.Length / 11];
        int scale;
        for (int i = 0; i < nodes.Length; i++)
            nodes[i] = CubeNode.Empty;
        faceNodes = new int[6];
        for (int i = 0; i < faceNodes.Length; i++)
            faceNodes[i] = -1;
        scale = MaxCoordinate(data);
        depth = MathUtil.Log2((long)(1073741824 / scale)) - 1;
        for (int i = 0; i < nodes.Length; i++)
        {
            int offset = i * 11;
            // A raw -1 becomes -1 in these four slots and -2 in the next four; a raw -2 always
            // becomes -1.
            int negY = Decode(data[offset], -1);
            int posY = Decode(data[offset + 1], -1);
            int posX = Decode(data[offset + 2], -1);
            int negX = Decode(data[offset + 3], -1);
            int negZ = Decode(data[offset + 4], -2);
            int posZ = Decode(data[offset + 5], -2);
            int origin = Decode(data[offset + 6], -2);
            int nodeDepth = Decode(data[offset + 7], -2);
            AccessFlags2 flags = AccessFlags2.None;
            // Forward and Backward are set when posX equals the node reached through the
            // neighbor's NegY or PosY. That neighbor must already be built, since later entries
            // still hold Empty.
            if (posX >= 0 && Link(negY, posY, AccessFlags2.Forward) == posX)
                flags |= AccessFlags2.Forward;
            if (posX >= 0 && Link(negY, posY, AccessFlags2.Backward) == posX)
                flags |= AccessFlags2.Backward;
            Edge vector;
            Orientation face;
            int x = data[offset + 8];
            int y = data[offset + 9];
            int z = data[offset + 10];
            // Any coordinate of -1 takes the midpoint of the posX and negX nodes, which must come
            // earlier in the data.
            if (x == -1 || y == -1 || z == -1)
                vector = ProjectionMath.MidPoint(nodes[posX].Vector, nodes[negX].Vector);
            else
                vector = Scale(x, y, z, scale);
            // Nodes at a face centre claim that face; a later one with the same face replaces an
            // earlier one.
            if ((face = FaceOf(vector, 1073741824)) != Orientation.None)
            {
                flags |= AccessFlags2.Face;
                faceNodes[(int)face] = i;
            }
            nodes[i] = new CubeNode(negY, posY, posX, negX, negZ, posZ, origin, nodeDepth, flags, vector);
        }
    }

    private static Edge Scale(int x, int y, int z, int scale)
    {
        // Multiplies in long before dividing, so values up to 1 << 30 cannot overflow. Example:
        // x=2 and scale=4 give 1 << 29.
        return new Edge((int)(x * 1073741824L / scale), (int)(y * 1073741824L / scale), (int)(z * 1073741824L / scale));
    }

    /// <summary>
    /// Exact match against the centre of each face of the cube [0, size]^3, with half = size
    /// &gt;&gt; 1. For example, (0, half, half) is NegativeX; any other point gives None.
    /// </summary>
    private static Orientation FaceOf(Edge vector, int size)
    {
        int half = size >> 1;
        if (vector.X == 0 && vector.Y == half && vector.Z == half)
            return Orientation.NegativeX;
        if (vector.X == size && vector.Y == half && vector.Z == half)
            return Orientation.PositiveX;
        if (vector.Y == 0 && vector.X == half && vector.Z == half)
            return Orientation.NegativeY;
        if (vector.Y == size && vector.X == half && vector.Z == half)
            return Orientation.PositiveY;
        if (vector.Z == 0 && vector.X == half && vector.Y == half)
            return Orientation.NegativeZ;
        if (vector.Z == size && vector.X == half && vector.Y == half)
            return Orientation.PositiveZ;
        return Orientation.None;
    }

    private static int MaxCoordinate(sbyte[] data)
    {
        // Starting at 0 ignores negative coordinates and yields 0 for empty data.
        int max = 0;
        for (int count = data.Length / 11, i = 0; i < count; i++)
        {
            int offset = i * 11;
            max = MathUtil.Max(max, data[offset + 8]);
            max = MathUtil.Max(max, data[offset + 9]);
            max = MathUtil.Max(max, data[offset + 10]);
        }
        return max;
    }

    private static int Decode(int value, int missing)
    {
        // Raw -1 means the value is absent and takes the caller's default; raw -2 is stored as -1.
        if (value == -1)
            return missing;
        if (value == -2)
            return -1;
        return value;
    }

    /// <summary>
    /// Starts from the first node if present: Backward gives its PosY, otherwise its NegY. Without
    /// a first node, the second node is used with the sides swapped. Returns -1 when both are
    /// missing.
    /// </summary>
    private int Link(int first, int second, AccessFlags2 flags)
    {
        if (first >= 0)
        {
            if ((flags & AccessFlags2.Backward) != 0)
                return nodes[first].PosY;
            return nodes[first].NegY;
        }
        if (second >= 0)
        {
            if ((flags & AccessFlags2.Backward) != 0)
                return nodes[second].NegY;
            return nodes[second].PosY;
        }
        return -1;
    }
}

[Tag]
[Flag]
internal partial struct CubeNode : IEquatable<CubeNode>
{
    public readonly int NegX;
    public readonly AccessFlags2 Flags;
    public readonly int PosX;
    public readonly Edge Vector;
    public readonly int NegY;
    public readonly int NegZ;
    public readonly int PosZ;
    public readonly int PosY;
    public readonly int Origin;
    public readonly int Depth;

    public override string ToString()
    {
        return Format(0);
    }

    internal CubeNode(int negY, int posY, int posX, int negX, int negZ, int posZ, int origin, int depth, AccessFlags2 flags, Edge vector)
    {
        NegX = negX;
        Flags = flags;
        PosX = posX;
        Vector = vector;
        NegY = negY;
        NegZ = negZ;
        PosZ = posZ;
        PosY = posY;
        Origin = origin;
        Depth = depth;
    }

    /// <summary>
    /// Every index is -1 and the vector is (-1,-1,-1); the constructor fills nodes with it before
    /// any record is decoded.
    /// </summary>
    public static readonly CubeNode Empty = new CubeNode(-1, -1, -1, -1, -1, -1, -1, -1, AccessFlags2.None, new Edge(-1, -1, -1));
}

internal sealed partial class BufferWriter : DisposableBase, IIndexedWriter, ICountable2, Disposable, IDisposableResource, IDisposable, CacheObject
{
    /// <summary>
    /// locked is true between the first WriteIndices call and Release or ResetBound. dirty is
    /// consumed by ReadCount. offset is the buffer position captured when the target was locked.
    /// </summary>
    private bool locked;
    private bool dirty;
    private IGridBuffer target;
    private ByteBuffer buffer;
    private int offset;

    public IGridBuffer Target
    {
        // Assigning the current target does nothing; a different one, null included, marks the
        // writer dirty.
        set
        {
            if (ReferenceEquals(target, value))
                return;
            target = value;
            MarkDirty();
        }
    }

    public void ResetBound()
    {
        // Drops the lock state without flushing, so the next WriteIndices locks and clears the
        // target again.
        locked = false;
    }

    public void Release()
    {
        // Flushes only when a lock was taken; the buffer reference is dropped in either case.
        if (locked)
        {
            locked = false;
            target.Flush();
        }
        buffer = null;
    }

    public void MarkDirty()
    {
        dirty = true;
    }

    /// <summary>
    /// The first call after a lock reset locks the target from the end, clears it and records the
    /// start offset. pairs holds (index, value) pairs, and each value goes at offset + index * 4.
    /// Example: {2, 7} writes 7 eight bytes past the offset; with an odd count the last element is
    /// ignored.
    /// </summary>
    public void WriteIndices(int[] pairs, int count)
    {
        if (!locked)
        {
            locked = true;
            buffer = target.Lock(Anchor.End, -1);
            target.Clear(0, -1);
            offset = buffer.Position;
        }
        for (int i = 1; i < count; i += 2)
            buffer.SetInt32At(offset + (pairs[i - 1] << 2), pairs[i]);
    }

    /// <summary>
    /// Returns -1 and drops the target when it is missing or not started, and sets dirty so that
    /// the next valid read returns 0. Returns 0 once after any change, then 1 while nothing
    /// changes.
    /// </summary>
    public int ReadCount()
    {
        if (target != null && !StateExtensions.IsStarted(target))
        {
            target = null;
            dirty = true;
            return -1;
        }
        if (target == null)
        {
            dirty = true;
            return -1;
        }
        if (dirty)
        {
            dirty = false;
            return 0;
        }
        return 1;
    }

    protected override void ReleaseResources()
    {
        buffer = null;
        target = null;
        base.ReleaseResources();
    }

    public BufferWriter() : base(false)
    {
    }
}

internal sealed partial class IndexBuffer2 : IAllocator
{
    private int size;
    private int[] data;
    private Quality owner;
    private bool preserve;
    private bool enabled;
    private bool full;

    public int Capacity
    {
        get { return data.Length; }
    }

    public int Size
    {
        get { return size; }
    }

    public int[] Data
    {
        get { return data; }
    }

    public Quality Owner
    {
        get { return owner; }
        set { owner = value; }
    }

    public bool Enabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    public bool IsFull
    {
        get { return full; }
    }

    /// <summary>
    /// Records the number of entries that Write copies and the preserve setting; data is not
    /// touched.
    /// </summary>
    public void Init(int size, bool preserve)
    {
        this.size = size;
        this.preserve = preserve;
    }

    /// <summary>
    /// A size of 0 succeeds without touching the buffer. It returns false when offset + size would
    /// pass the buffer length; otherwise it copies the first size entries of data starting at
    /// offset.
    /// </summary>
    public bool Write(IndexBuffer buffer, int offset = 0, Anchor anchor = Anchor.Start)
    {
        if (size == 0)
            return true;
        if (offset + size > buffer.Length)
            return false;
        ((IGridBuffer)buffer).WriteIndices(offset, data, 0, size, anchor);
        return true;
    }
}
