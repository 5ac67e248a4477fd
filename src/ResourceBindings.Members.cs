internal partial struct ResourceBindings
{
    /// <summary>The bindings that draw into the node alone (FromNode).</summary>
    public static ResourceBindings From(IContainerNode node) => FromNode(node);
}
