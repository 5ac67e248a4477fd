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
}
