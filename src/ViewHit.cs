/// <summary>A hit on a view layer and the node it shows, inside the hit of the parent view.</summary>
internal sealed class ViewHit : HitResult
{
    public readonly LayerBase View;
    public readonly ISceneGraphNode Node;

    public ViewHit(double distance, LayerBase view, ISceneGraphNode node, EntityHit parent) : base(distance, ValueFlags.View, parent)
    {
        View = view;
        Node = node;
    }
}
