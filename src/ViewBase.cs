/*
 * Base for layers that live in a scene view of type T0. Add stores the view and flushes at once,
 * Refresh forgets it, and a render context is held between Begin and End. DataSource and
 * EnsureAttached depend on the stored view, and UpdateState invalidates when the parent view's
 * enabled state flips. SubmitMarker places a measured node on screen at a projected 3D position.
 */
#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

internal abstract class ViewBase<T0> : LayerBase, ISceneLayer, ISceneItem, Disposable, IDisposableResource, System.IDisposable, StateBase, IHitTest, IRenderEvents, IDispatcher, IStartable, IMarker where T0 : class , ISceneGraphNode
{
    #region ViewBase()

    protected ViewBase()
    {
        enabled = true;
        // Starting as enabled means the first UpdateState invalidates only if the parent reports
        // disabled.
        parentEnabled = true;
    }

    #endregion
    #region Fields

    protected RenderContext hostRef;

    protected T0 attachedView;

    private bool parentEnabled;

    private bool enabled;

    #endregion
    #region Properties

    public virtual ISceneNode ParentView
    {
        get
        {
            return null;
        }
    }

    public bool Enabled
    {
        get
        {
            return enabled;
        }
        set
        {
            if (value != enabled)
            {
                enabled = value;
                Invalidate();
            }
        }
    }

    #endregion
    #region IDispatcher Members

    [Hook]
    public virtual bool Dispatch(ShaderOperand input)
    {
        return false;
    }

    #endregion
    #region IRenderEvents Members

    public virtual void Begin(RenderContext context)
    {
        hostRef = context;
    }

    public virtual void End()
    {
        hostRef = null;
    }

    [Hook]
    public virtual void TrySetSize(Size2 size)
    {
    }

    [Hook]
    public virtual void Reserve(int count)
    {
    }

    #endregion
    #region HitResult Members

    public sealed override HitResult Emit(double distance, IValueMatcher matcher)
    {
        // The parent's hit is requested even when this view's hit is not accepted, and it is cast
        // to an entity hit for nesting.
        HitResult parentHit = this.ParentView == null ? null : this.ParentView.Emit(distance, matcher);
        if (matcher.Accepts(ValueFlags.View))
        {
            ViewHit hit;
            matcher.Add(hit = new ViewHit(distance, this, attachedView, (EntityHit) parentHit));
            return hit;
        }
        return null;
    }

    [Hook]
    public virtual void Bind(Size2 size, IValueMatcher matcher)
    {
    }

    #endregion
    #region ISceneLayer Members

    [Hook]
    public virtual void Mark(RenderContext context)
    {
    }

    [Hook]
    public virtual void Register(GeometryBatch batch)
    {
    }

    [Hook]
    public virtual void Unregister(IElementNode element)
    {
    }

    [Hook]
    public virtual void Start()
    {
    }

    [Hook]
    public virtual void Stop()
    {
    }

    public virtual void Add(ISceneGraphNode node)
    {
        // The cast throws if the node is not a T0. Flushing at once lets the layer update against
        // the new view.
        attachedView = (T0) node;
        Flush();
    }

    public bool TryRemove(ISceneGraphNode node)
    {
        // Only the type is checked; the stored view stays in place.
        return node is T0;
    }

    public virtual void Refresh()
    {
        attachedView = null;
    }

    #endregion
    #region LayerBase Members

    protected sealed override IDataSource DataSource
    {
        get
        {
            if (attachedView != null)
                return attachedView.View.Scene.DataSource;
            return null;
        }
    }

    [Assertion]
    protected sealed override void EnsureAttached(string operation)
    {
        if (attachedView == null)
            throw BadStateException.CreateBadState(operation, "Not attached to a scene view.");
    }

    protected override void UpdateState()
    {
        ISceneNode parent;
        // Layers without a parent view skip this check.
        if ((parent = this.ParentView) == null)
            return;
        bool isEnabled = parent.IsEnabled;
        if (isEnabled != parentEnabled)
        {
            parentEnabled = isEnabled;
            this.Invalidate();
        }
    }

    protected override void ReleaseResources()
    {
        hostRef = null;
        attachedView = null;
        base.ReleaseResources();
    }

    #endregion
    #region Methods

    protected int SubmitMarker(INode node, Vector3 position, Vector2f anchor)
    {
        // Without a node or a render context nothing is placed and 0 is returned.
        if (node == null || hostRef == null)
            return 0;
        Size2 size;
        size = node.Measure(hostRef);
        if (size.Equals(Size2.Zero))
            return 0;
        double radius;
        // This is the radius of a circle with the node's area; for example, a 10 by 10 node gives
        // sqrt(100/π) ≈ 5.64.
        radius = MathUtil.Sqrt(size.X * size.Y / System.Math.PI);
        Vector32 projected;
        // The attached view must be an animated node, because its track does the projection. An
        // invalid result means the marker is not placed.
        projected = ProjectionHelpers.ProjectWithLimit(((IAnimatedNode) (attachedView)).Track, position, radius);
        if (projected.IsInvalid)
            return 0;
        Size2 origin;
        // Shifts by the anchor fraction of the size plus half a pixel. For example, a 20 by 10
        // node with anchor (0.5, 1) projected at (100, 50) gives a corner of (89.5, 39.5) before
        // rounding.
        Vector2f corner = Converter.ToVector2f(projected).Offset(-size.X * anchor.X - 0.5f, -size.Y * anchor.Y - 0.5f);
        origin = Converter.ToSize2(corner.Round());
        // The rounded rectangle, the unrounded corner and the depth all go to the view's metadata,
        // and the submit result is returned.
        return attachedView.Metadata.Submit(node, Rect.FromSize(origin.X, origin.Y, size.X, size.Y), corner, projected.Depth, 0);
    }

    #endregion
}


#endregion
