internal sealed partial class MeshTree
{
    /// <summary>
    /// The node linked from the given slot (0..3) of a node: shadowDown holds slot keys, so the key
    /// is shifted back to a node. Negative when there is none (-2 for a missing node).
    /// </summary>
    public int GetChild(int node, int slot)
    {
        if (node < 0)
            return -2;
        int key = shadowDown[node << 2 | slot];
        return key < 0 ? key : key >> 2;
    }

    /// <summary>Child i of a node: -1 when it is culled, -2 when there is none (FindVisibleNeighbor).</summary>
    public int ChildAt(int node, int i)
    {
        return FindVisibleNeighbor(node, i);
    }

    /// <summary>The four children of a node (GetNeighborRaw for slots 0 to 3).</summary>
    public IntVector4 GetChildren(int node)
    {
        return new IntVector4(GetNeighborRaw(node, 0), GetNeighborRaw(node, 1), GetNeighborRaw(node, 2), GetNeighborRaw(node, 3));
    }

    /// <summary>True when no slot of the node links a child.</summary>
    public bool IsLeaf(int node)
    {
        int key = node << 2;
        return shadowDown[key] < 0 && shadowDown[key | 1] < 0 && shadowDown[key | 2] < 0 && shadowDown[key | 3] < 0;
    }

    /// <summary>Flags the culled directions of a node in the flag table (SetFlags); 15 flags it fully.</summary>
    public void SetCulledMask(int node, int mask) => SetFlags(node, mask);

    /// <summary>Flags the given edge directions of a node (SetFlags).</summary>
    public void MarkEdges(int node, int mask) => SetFlags(node, mask);

    /// <summary>Marks a node as emitted in the flag table (SetMarks).</summary>
    public void Mark(int node) => SetMarks(node);

    public void MarkPending(int node) => SetMarks(node);

    /// <summary>The node in slot e of a node (GetNeighborRaw).</summary>
    public int GetEdgeVertex(int node, int e) => GetNeighborRaw(node, e);

    /// <summary>The node in slot j of an edge node (GetNeighborRaw); -1 when there is none.</summary>
    public int GetVertexChild(int node, int j) => GetNeighborRaw(node, j);

    public int GetLeaf(int node, int j) => GetNeighborRaw(node, j);

    /// <summary>The child across edge e: -1 when it is culled, -2 when there is none (FindNeighbor).</summary>
    public int GetEdgeChild(int node, int e) => FindNeighbor(node, e);
}

internal sealed partial class MeshTree
{
    /// <summary>Adds the nodes a view marked visible to the culling table (MarkVisible).</summary>
    public void AddView(MeshMarks view) => MarkVisible(view);

    /// <summary>Writes the tree's culling into the filter marks, face by face (MarkFaces).</summary>
    public void AddFilter(MeshMarks filter) => MarkFaces(filter);
}
