/*
 * Scene node that groups child nodes, terrain objects, terrain primitives and attachments, and
 * mirrors each group into the scene it belongs to. Adding or removing an entry always updates the
 * local collection, which is created on first use and set to null when it empties, but it touches
 * the scene only while sceneRef is set. Attach pushes the groups in the order attachments,
 * targets, primitives, children, and Reset undoes them in exactly the reverse order, walking each
 * list from last to first.
 */
using System;

internal sealed partial class GroupNode : ComponentBase, IDocumentStore, Disposable, IDisposableResource, System.IDisposable, IDrawSession
{
    public override RenderFlags3 Layer
    {
        get
        {
            return RenderFlags3.Updatable;
        }
    }

    /// <summary>
    /// If Add rejects the node as already present, the node is disposed and nothing reaches the
    /// scene. Otherwise the scene receives the node's TryAcquire result rather than the node
    /// itself.
    /// </summary>
    public void Load(ISceneNode node)
    {
        if (children == null)
        {
            children = new PathCollection<ISceneNode>(12);
        }

        if (!children.Add(node))
        {
            node.Dispose();
            return;
        }

        if (sceneRef != null)
        {
            sceneRef.Load((ISceneNode)(object)node.TryAcquire());
        }
    }

    /// <summary>
    /// Only a node actually held as a child is disposed and passed on. An emptied collection goes
    /// back to null, so later calls take the early return until Load creates it again.
    /// </summary>
    public void Save(ISceneNode node)
    {
        if (children == null || !children.Remove(node))
        {
            return;
        }

        ISceneNode removed = node;
        removed.Dispose();
        if (children.Count == 0)
        {
            children = null;
        }

        if (sceneRef != null)
        {
            sceneRef.Save(removed);
        }
    }

    /// <summary>
    /// A mask that fails the visibility test returns maxDistance untouched. Otherwise the value is
    /// threaded through every child and then every target, each call receiving what the previous
    /// one returned, so with no children or targets the input comes back unchanged.
    /// </summary>
    public override double HitDistance(long mask, Vector3 point, double maxDistance = 1.7976931348623157e+308)
    {
        if (!IsVisibleTo(mask))
        {
            return maxDistance;
        }

        if (children != null)
        {
            for (int count = children.Count, i = 0; i < count; i++)
            {
                maxDistance = ((ISceneItem)children.GetAt(i)).HitDistance(mask, point, maxDistance);
            }
        }

        if (targets != null)
        {
            for (int count = targets.Count, i = 0; i < count; i++)
            {
                maxDistance = targets.GetAt(i).HitDistance(point, maxDistance, 0d);
            }
        }

        return maxDistance;
    }

    /// <summary>
    /// Only targets are subscribed; children, primitives and attachments are not visited.
    /// </summary>
    public override void Subscribe(Box box, IValueMatcher matcher)
    {
        if (targets != null)
        {
            for (int count = targets.Count, i = 0; i < count; i++)
            {
                SubscribeTarget(targets.GetAt(i), box, matcher);
            }
        }
    }

    /// <summary>
    /// Base attach runs first, and children are loaded into the session through TryAcquire, as Load
    /// does.
    /// </summary>
    public override void Attach(IDocumentSession session)
    {
        base.Attach(session);
        if (attachments != null)
        {
            for (int count = attachments.Count, i = 0; i < count; i++)
            {
                AttachChild(attachments.GetAt(i));
            }
        }

        if (targets != null)
        {
            for (int count = targets.Count, i = 0; i < count; i++)
            {
                session.Terrain.AddObject(targets.GetAt(i));
            }
        }

        if (primitives != null)
        {
            for (int count = primitives.Count, i = 0; i < count; i++)
            {
                session.Terrain.AddPrimitive(primitives.GetAt(i));
            }
        }

        if (children != null)
        {
            for (int count = children.Count, i = 0; i < count; i++)
            {
                ISceneNode child = children.GetAt(i);
                session.Load((ISceneNode)(object)child.TryAcquire());
            }
        }
    }

    /// <summary>
    /// Every non-empty collection is reached through sceneRef with no null check, so this must run
    /// while sceneRef is set.
    /// </summary>
    public override void Reset()
    {
        if (children != null)
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                sceneRef.Save(children.GetAt(i));
            }
        }

        if (primitives != null)
        {
            for (int i = primitives.Count - 1; i >= 0; i--)
            {
                sceneRef.Terrain.RemovePrimitive(primitives.GetAt(i));
            }
        }

        if (targets != null)
        {
            for (int i = targets.Count - 1; i >= 0; i--)
            {
                sceneRef.Terrain.RemoveObject(targets.GetAt(i));
            }
        }

        if (attachments != null)
        {
            for (int i = attachments.Count - 1; i >= 0; i--)
            {
                DetachChild(attachments.GetAt(i));
            }
        }

        base.Reset();
    }

    /// <summary>
    /// A duplicate returns early without notifying. While attached, the primitive also goes to the
    /// scene terrain and the node is invalidated; while detached it is only recorded and reaches
    /// the terrain at the next Attach.
    /// </summary>
    public void RegisterDelegate(TerrainPrimitive primitive)
    {
        if (primitives == null)
        {
            primitives = new PathCollection<TerrainPrimitive>(12);
        }

        if (!primitives.Add(primitive))
        {
            return;
        }

        if (sceneRef != null)
        {
            sceneRef.Terrain.AddPrimitive(primitive);
            NotifyChanged();
        }
    }

    /// <summary>
    /// Removing an unknown primitive does nothing. The terrain and invalidation are touched only
    /// while attached.
    /// </summary>
    public void UnregisterDelegate(TerrainPrimitive primitive)
    {
        if (primitives == null || !primitives.Remove(primitive))
        {
            return;
        }

        if (primitives.Count == 0)
        {
            primitives = null;
        }

        if (sceneRef != null)
        {
            sceneRef.Terrain.RemovePrimitive(primitive);
            NotifyChanged();
        }
    }

    /// <summary>
    /// Same pattern as RegisterDelegate, applied to terrain objects.
    /// </summary>
    public void RegisterTarget(TerrainObject target)
    {
        if (targets == null)
        {
            targets = new PathCollection<TerrainObject>(12);
        }

        if (!targets.Add(target))
        {
            return;
        }

        if (sceneRef != null)
        {
            sceneRef.Terrain.AddObject(target);
            NotifyChanged();
        }
    }

    public void UnregisterTarget(TerrainObject target)
    {
        if (targets == null || !targets.Remove(target))
        {
            return;
        }

        if (targets.Count == 0)
        {
            targets = null;
        }

        if (sceneRef != null)
        {
            sceneRef.Terrain.RemoveObject(target);
            NotifyChanged();
        }
    }

    public void NotifyChanged()
    {
        Invalidate();
    }

    /// <summary>
    /// Children are disposed through the helper, while the other lists are only dropped, so their
    /// entries are not disposed here.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (children != null)
        {
            DisposableHelper<ISceneNode>.DisposeList((IIndexedList<ISceneNode>)children);
            children = null;
        }

        attachments = null;
        targets = null;
        primitives = null;
        base.ReleaseResources();
    }
}
