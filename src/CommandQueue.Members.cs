sealed partial class CommandQueue
{
    private NodeTreeBase[] trees;
}

sealed partial class CommandQueue
{
    /// <summary>The node trees the queued commands are for.</summary>
    internal NodeTreeBase[] Nodes
    {
        get { return trees; }
    }
}
