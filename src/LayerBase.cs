/*
 * Common base for scene layers that tracks an active flag, a pending-update flag, a one-shot
 * changed flag, a flag mask and a tag. Setters that change the layer call Invalidate. Flush then
 * runs UpdateState and, if an update is pending, calls Update and MarkChanged, which Contains
 * reports once. Subclasses supply DataSource and EnsureAttached, and the hit helpers check the
 * matcher and this layer's flags before adding surface or screen hits.
 */
using System;

#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

internal abstract class LayerBase : DisposableBase, ISceneItem, Disposable, IDisposableResource, IDisposable, StateBase, IHitTest
{
    #region Constructor

    protected LayerBase() : base(false)
    {
        this.active = true;
        // All bits are set, so HasFlags matches any non-zero mask until Flags is changed.
        flags = -1L;
    }

    #endregion
    #region Fields

    private bool changed;

    private bool active;

    private bool needsUpdate;

    private long flags;

    private object tag;

    #endregion
    #region Properties

    public virtual RenderFlags3 Layer
    {
        get
        {
            return RenderFlags3.All;
        }
    }

    public bool IsActive4
    {
        get
        {
            return active;
        }
        set
        {
            // Only a real change invalidates, so assigning the same value again does no work.
            if (value != active)
            {
                active = value;
                Invalidate();
            }
        }
    }

    public bool NeedsUpdate
    {
        get
        {
            return needsUpdate;
        }
    }

    public virtual int Order
    {
        get
        {
            return 0;
        }
    }

    public long Flags
    {
        get
        {
            return flags;
        }
        set
        {
            flags = value;
        }
    }

    public object Tag2
    {
        get
        {
            return tag;
        }
        set
        {
            tag = value;
        }
    }

    #endregion
    #region HitResult Members

    [Hook]
    public virtual HitResult Emit(double distance, IValueMatcher matcher)
    {
        return null;
    }

    #endregion
    #region IHitTest Members

    /// <summary>
    /// Reports the changed flag and clears it, so the result is true once after each MarkChanged
    /// and false after that.
    /// </summary>
    public virtual bool Contains(float elapsed)
    {
        if (changed)
        {
            changed = false;
            return true;
        }
        return false;
    }

    #endregion
    #region ISceneItem Members

    [Hook]
    public virtual void LoadState(ArrayReader reader)
    {
    }

    [Hook]
    public virtual void SaveState(ArrayBuilder builder)
    {
    }

    [Hook]
    public virtual void Subscribe(Box ray, IValueMatcher matcher)
    {
    }

    /// <summary>
    /// UpdateState runs only when nothing is pending, which lets subclasses call Invalidate. If
    /// still nothing is pending, the method returns. The flag is cleared before Update runs, so an
    /// Invalidate made inside Update stays pending for the next Flush.
    /// </summary>
    public void Flush()
    {
        if (!needsUpdate)
        {
            this.UpdateState();
            if (!needsUpdate)
                return;
        }
        needsUpdate = false;
        this.Update();
        this.MarkChanged();
    }

    [Hook]
    public virtual double HitDistance(long mask, Vector3 point, double limit = double.MaxValue)
    {
        return limit;
    }

    #endregion
    #region LayerBase Members

    protected abstract IDataSource DataSource
    {
        get;
    }

    [Assertion]
    [Guard]
    protected abstract void EnsureAttached(string operation);

    #endregion
    #region Methods

    protected void MarkChanged()
    {
        changed = true;
    }

    protected void Invalidate()
    {
        needsUpdate = true;
    }

    [Hook]
    protected virtual void UpdateState()
    {
    }

    /// <summary>
    /// Compares a cached version with the config's version, invalidates on a mismatch and returns
    /// the value to store. A null config counts as version 0: for example, cached 3 with a null
    /// config invalidates and returns 0.
    /// </summary>
    protected int CheckVersion(int version, ConfigBase config)
    {
        if (config == null)
        {
            if (version != 0)
                Invalidate();
            return 0;
        }
        int current = config.Version;
        if (current != version)
            Invalidate();
        return current;
    }

    protected override void ReleaseResources()
    {
        tag = null;
        base.ReleaseResources();
    }

    [Hook]
    protected virtual void Update()
    {
    }

    /// <summary>
    /// Attaching is skipped when the holder already points at this layer's source.
    /// </summary>
    protected void AttachSource(IPathHolder holder)
    {
        IDataSource source;
        source = this.DataSource;
        if (object.ReferenceEquals(holder.Source, source))
            return;
        AttachExtensions.TryAttach(holder, source);
    }

    /// <summary>
    /// Detaches only when the holder's source is this layer's own, and leaves holders bound to
    /// another source alone.
    /// </summary>
    protected void DetachSource(IPathHolder holder)
    {
        IDataSource source;
        source = this.DataSource;
        if (object.ReferenceEquals(holder.Source, source))
            holder.Detach();
    }

    [HotPath]
    protected bool HasFlags(long mask)
    {
        // True when any bit of mask is set, not only when all are. For example, flags 0b0101 with
        // mask 0b0110 give true.
        return (flags & mask) != 0L;
    }

    protected bool HitSurface(IRayTarget target, Box ray, IValueMatcher matcher)
    {
        Vector3 position;
        Vector3 normal;
        // The checks run in order: surface kind, then flag mask, then the intersection limited to
        // the matcher's maximum range.
        if (matcher.Accepts(ValueFlags.Surface) && matcher.Accepts(flags) && target.Intersect(ray, out position, out normal, matcher.Range.Max))
        {
            double distance = ray.DistanceTo(position);
            // The distance is measured from the ray to the hit point, and Emit may add an owner
            // hit for this layer that becomes nested in this one.
            SurfaceHit hit = new SurfaceHit(distance, position, normal, target.Owner, target.Index, this.Emit(distance, matcher));
            matcher.Add(hit);
            return true;
        }
        return false;
    }

    protected bool HitCommand(ISceneGraphNode node, int commandId, Size2 point, IValueMatcher matcher)
    {
        if (commandId <= 0)
            return false;
        RenderCommand command;
        command = node.Metadata.Lookup(commandId);
        // Unknown ids come back as RenderCommand.Empty and are skipped.
        if (command.Equals(RenderCommand.Empty))
            return false;
        this.HitRect(node, command.Bounds, command.Scale, command.Node, point, matcher);
        return false;
    }

    protected bool HitRect(ISceneGraphNode node, Rect bounds, float scale, INode element, Size2 point, IValueMatcher matcher)
    {
        if (matcher.Accepts(ValueFlags.Screen) && matcher.Accepts(flags))
        {
            Size2 local;
            local = point.Subtract(node.Content.Origin);
            if (bounds.Contains(local))
            {
                // Animated nodes supply a distance from their track at the command's scale; other
                // nodes use 0.
                double distance = node is IAnimatedNode ? ((IAnimatedNode) (node)).Track.DistanceAt(scale) : 0.0;
                if (matcher.Accepts(Interval.Point(distance)))
                {
                    matcher.Add(new ScreenHit(distance, element, bounds, local.Subtract(bounds.Origin), this.Emit(distance, matcher)));
                    return true;
                }
            }
        }
        return false;
    }

    #endregion
}


#endregion
