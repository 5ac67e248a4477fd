using System;

internal sealed partial class GroupNode
{
    private PathCollection<ISceneNode> children;

    private PathCollection<TerrainObject> targets;

    private PathCollection<TerrainPrimitive> primitives;

    /// <summary>Holders bound to the scene's data source while the group is attached.</summary>
    private PathCollection<IPathHolder> attachments;

    /// <summary>Whether the group is active and its flags share a bit with the mask.</summary>
    private bool IsVisibleTo(long mask)
    {
        return IsActive4 && HasFlags(mask);
    }

    private void AttachChild(IPathHolder holder)
    {
        AttachSource(holder);
    }

    private void DetachChild(IPathHolder holder)
    {
        DetachSource(holder);
    }

    /// <summary>Reports a hit of the ray on the target's bounds.</summary>
    private void SubscribeTarget(TerrainObject target, Box ray, IValueMatcher matcher)
    {
        HitSurface(target, ray, matcher);
    }
}
