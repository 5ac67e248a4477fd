/*
 * Base for scene components that reach their scene through a session reference. Attach stores the
 * session, and Reset and ReleaseResources clear it; while it is set, DataSource reads the scene's
 * data source and EnsureAttached passes. The id given to the constructor is fixed for the object's
 * life and is exposed as Ticks. Emit adds an entity hit carrying this component and its session
 * whenever the matcher accepts entities.
 */
using System;

#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

internal abstract class ComponentBase : LayerBase, ISceneNode, ISceneItem, Disposable, IDisposableResource, IDisposable, StateBase, IHitTest, ITicked
{
    #region Constructor

    /// <summary>
    /// -1 is the value Ticks returns when no id is passed.
    /// </summary>
    protected ComponentBase(long entityId = -1L)
    {
        this.entityId = entityId;
    }

    #endregion
    #region Fields

    protected IDocumentSession sceneRef;

    private readonly long entityId;

    #endregion
    #region Properties

    [Hook]
    public virtual ISceneLayer Create(ISceneGraphNode node)
    {
        return null;
    }

    public long Ticks
    {
        get
        {
            return entityId;
        }
    }

    #endregion
    #region HitResult Members

    public sealed override HitResult Emit(double distance, IValueMatcher matcher)
    {
        if (matcher.Accepts(ValueFlags.Entity))
        {
            EntityHit hit;
            // The hit is both added to the matcher and returned, so LayerBase's surface and screen
            // hits can nest it as their owner.
            matcher.Add(hit = new EntityHit(distance, this, sceneRef));
            return hit;
        }
        return null;
    }

    #endregion
    #region LayerBase Members

    protected sealed override IDataSource DataSource
    {
        get
        {
            if (sceneRef != null)
                return sceneRef.Scene.DataSource;
            return null;
        }
    }

    [Assertion]
    protected sealed override void EnsureAttached(string operation)
    {
        if (sceneRef == null)
            throw BadStateException.CreateBadState(operation, "Not attached to a scene.");
    }

    public virtual void Attach(IDocumentSession session)
    {
        sceneRef = session;
    }

    public virtual void Reset()
    {
        sceneRef = null;
    }

    protected override void ReleaseResources()
    {
        sceneRef = null;
        base.ReleaseResources();
    }

    #endregion
}


#endregion
