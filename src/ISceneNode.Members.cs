internal partial interface ISceneNode
{
    /// <summary>Same as <see cref="ISceneItem.Order"/>: the position in the controller's sorted layer list.</summary>
    int Priority => Order;

    /// <summary>Same as <see cref="ISceneItem.Layer"/>: the node's render flags.</summary>
    RenderFlags3 Registry => Layer;
}
