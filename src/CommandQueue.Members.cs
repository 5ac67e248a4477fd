sealed partial class CommandQueue
{
    private NodeTreeBase[] trees;
}
