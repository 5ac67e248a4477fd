//Compositional part of a container class: manage relation-ship with children, hierarchy assignments, etc
internal partial class Panel : GuiComponent
{
    protected StateStore layoutState;
    private Margin borders;
    /// <summary>
    /// True only while ProcessPendingUpdates validates the two axes. InvalidateLayout called during
    /// that window only records its kind in pendingInvalidateFlags.
    /// </summary>
    private bool hasChanged;
    /// <summary>
    /// Child order drives drawing, hit testing and event dispatch. ReleaseResources sets this to
    /// null, which is why the dispatch loops test it after calling into a child.
    /// </summary>
    [Borrowed]
    internal ArrayList<GuiComponent> children;
    /// <summary>
    /// Active child set through SetActiveChild. It is cleared when that child is removed here or
    /// moved to another panel.
    /// </summary>
    internal GuiComponent focusedChild;
    /// <summary>
    /// Horizontal layout bound to AutoSizeMode.AutoInstance; vertSize is bound to
    /// FixedSizeMode.FixedInstance.
    /// </summary>
    private AxisLayout<GuiComponent> horzSize;
    private AxisLayout<GuiComponent> vertSize;
    /// <summary>
    /// Cache for CreateGeometry. When cachedSizeValid is true, the next Geometry read rebuilds it;
    /// InvalidateLayout sets the flag to true and Geometry resets it to false.
    /// </summary>
    private Margin privateSizingLimits;
    private bool cachedSizeValid;
    /// <summary>
    /// Strongest invalidation kind deferred during validation, compared by enum order. None means
    /// nothing is queued.
    /// </summary>
    private CaseKind pendingInvalidateFlags;

    public Margin Geometry
    {
        get
        {
            if (cachedSizeValid)
            {
                cachedSizeValid = false;
                privateSizingLimits = CreateGeometry();
            }
            return privateSizingLimits;
        }
    }

    public virtual Rect Bounds2
    {
        get { return Rect.Create(0, 0, Width, Height); }
    }

    public virtual Pair<BorderFlags, int> Origin
    {
        get { return Pair<BorderFlags, int>.Create(BorderFlags.None, 0); }
    }

    public virtual IReadOnlyList<GuiComponent> Children2
    {
        get { return children; }
    }

    /// <summary>
    /// For a root panel, this is true when it has any focused child. Otherwise it is true when the
    /// parent's focusedChild is this panel.
    /// </summary>
    public override bool IsTopmost
    {
        get
        {
            if (parent == null)
                return focusedChild != null;
            return object.ReferenceEquals(parent.focusedChild, this);
        }
    }

    public override Constraint DefaultState
    {
        get
        {
            Constraint state = base.DefaultState;
            state = state.WithSecondary(0);
            return state.With(0);
        }
    }

    public override Constraint Style
    {
        get
        {
            // EnsureStyle runs first so the properties read below are current. The setter writes
            // the same properties back, with BaseGeometry going through its own change check.
            EnsureStyle();
            Constraint style = Constraint.From(Margin);
            style = style.With(DockFlags);
            style = style.With(Foreground);
            style = style.WithSecondary(Border);
            // Border is applied as secondary and Outline as tertiary.
            style = style.WithTertiary(Outline);
            style = style.With(borders);
            style = style.WithSecondary(Padding);
            style = style.WithSecondary(MaxSize);
            return style.With(Size);
        }
        set
        {
            base.DockFlags = value.DockFlags;
            Foreground = value.Foreground;
            base.Margin = value.Margin;
            base.Border = value.Border;
            base.Outline = value.Outline;
            BaseGeometry = value.BaseGeometry;
            base.Padding = value.Padding;
            MaxSize = value.MaxSize;
            base.Size = value.Size;
        }
    }

    public Margin BaseGeometry
    {
        get
        {
            EnsureStyle();
            return borders;
        }
        set
        {
            EnsureStyle();
            // Assigning an equal value returns early, so a no-op assignment raises no
            // InvalidateMeasure.
            if (borders.Equals(value))
                return;
            borders = value;
            RaiseChanged(CaseKind.InvalidateMeasure);
        }
    }

    public override StyleSelector Theme
    {
        get { return ContainerName; }
    }

    public Panel()
    {
        children = new ArrayList<GuiComponent>(12);
        horzSize = new AxisLayout<GuiComponent>(this, AutoSizeMode.AutoInstance);
        vertSize = new AxisLayout<GuiComponent>(this, FixedSizeMode.FixedInstance);
        borders = global::Margin.Empty;
        layoutState = new StateStore();
        privateSizingLimits = global::Margin.Empty;
        // Starts true so the first Geometry read calls CreateGeometry.
        cachedSizeValid = true;
    }

    public virtual void AddChild([Borrowed] GuiComponent m)
    {
        AddChild(m, m.Style);
    }

    public virtual void AddChild([Borrowed] GuiComponent m, Constraint constraint)
    {
        // A child owned by another panel is detached first. It is removed from that list and loses
        // focus there, it is deactivated if the old parent had a render target, and the old
        // parent's layout is invalidated.
        if (!object.ReferenceEquals(m.parent, this) && m.parent != null)
        {
            Panel oldParent = m.parent;
            oldParent.children.Remove(m);
            m.parent = null;
            if (object.ReferenceEquals(oldParent.focusedChild, m))
                oldParent.focusedChild = null;
            if (oldParent.HasRenderTarget)
                m.Deactivate();
            oldParent.InvalidateLayout(CaseKind.InvalidateBoundsChanged);
        }

        m.Style = constraint.With(m.DefaultState);
        // If the component returned by m.FocusedChild is in this list, the new child is inserted
        // before it. Otherwise IndexOf gives -1 and the child is appended.
        int idx = children.IndexOf(m.FocusedChild);
        if (idx < 0)
        {
            children.Add(m);
        }
        else
        {
            children.Insert(idx, m);
        }
        m.parent = this;

        // A child joins the render context immediately only if this panel already has a render
        // target.
        if (HasRenderTarget)
            m.Begin(renderContext);

        InvalidateLayout(CaseKind.InvalidateBoundsChanged);
    }

    /// <summary>
    /// With executive false, any child counts. With executive true, Hollow children are skipped. An
    /// empty list gives false.
    /// </summary>
    [HotPath]
    public virtual bool HasVisibleChildren(bool executive)
    {
        for (int i = 0; i < children.Count; i++)
        {
            if (!executive || children.GetAt(i).Visibility != ResultKind.Hollow)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Walks up from the child, adding each component's Bounds.Location, and stops on reaching this
    /// panel, whose own offset is not added. For example, a child at (5,3) inside P at (10,10)
    /// inside this maps rect origin (1,1) to (6,4) and then to (16,14). If this is not an ancestor,
    /// the walk runs to the root.
    /// </summary>
    public Rect TransformToRoot(GuiComponent child, Rect rect)
    {
        Rect result = rect;
        GuiComponent current = child;
        Panel next;
        do
        {
            result = result.Offset(current.Bounds.Location);
            next = current.Parent;
            current = next;
        } while (next != null && !object.ReferenceEquals(current, this));
        return result;
    }

    public virtual void RemoveChild(GuiComponent m)
    {
        // Components not parented here are ignored.
        if (!object.ReferenceEquals(m.parent, this))
            return;

        bool removed = children.Remove(m);
        m.parent = null;
        if (object.ReferenceEquals(focusedChild, m))
            focusedChild = null;
        if (HasRenderTarget)
            m.Deactivate();
        // Deactivation happens before disposal. The child is disposed only if it was actually
        // found in the list.
        if (removed)
            m.Dispose();

        InvalidateLayout(CaseKind.InvalidateBoundsChanged);
    }

    public void RemoveAllChildren()
    {
        int last;
        // Removes from the end, re-reading the length each time because every RemoveChild shrinks
        // the list.
        while ((last = Children2.Length - 1) >= 0)
            RemoveChild(Children2.GetAt(last));
    }

    public override GuiComponent Clone()
    {
        if (focusedChild != null)
            return focusedChild.Clone();
        return base.Clone();
    }

    public override void Deactivate()
    {
        if (children != null)
        {
            for (int i = 0; i < children.Count; i++)
                children.GetAt(i).Deactivate();
        }
        base.Deactivate();
    }

    public override void Reserve(int depth)
    {
        for (int i = 0; i < children.Count; ++i)
            children.GetAt(i).Reserve(depth);
    }

    public override GuiComponent HitTestInteractive()
    {
        for (int i = 0; i < children.Count; i++)
        {
            GuiComponent hit;
            if ((hit = children.GetAt(i).HitTestInteractive()) != null)
                return hit;
        }
        return base.HitTestInteractive();
    }

    public override bool Contains(float timeSince)
    {
        // Pending layout work is flushed first. Results are OR-ed without short-circuiting, so
        // every child is called even after one returns true.
        ProcessPendingUpdates();
        bool ret = base.Contains(timeSince);
        for (int i = 0; i < children.Count; ++i)
            ret |= children.GetAt(i).Contains(timeSince);
        return ret;
    }

    /// <summary>
    /// Runs at most two passes. Each pass validates both axes while hasChanged is true, so
    /// invalidations raised during validation are only queued. A queued kind is applied and forces
    /// another pass; otherwise the loop stops once neither axis reports work. Anything queued in
    /// the second pass is applied, but it is not validated until the next call.
    /// </summary>
    public void ProcessPendingUpdates()
    {
        if (HasRenderTarget == false)
            return;
        for (int i = 0; i < 2; ++i)
        {
            hasChanged = true;
            //Flush size invalidation
            bool h = horzSize.Validate();
            bool v = vertSize.Validate();
            hasChanged = false;
            if (pendingInvalidateFlags != CaseKind.None)
            {
                CaseKind f = pendingInvalidateFlags;
                pendingInvalidateFlags = CaseKind.None;
                InvalidateLayout(f);
                continue;
            }
            if (h == false && v == false)
                break;
        }
    }

    protected GuiComponent FocusedChild2
    {
        get { return focusedChild; }
    }

    /// <summary>
    /// The horizontal range supplies the left and right edges and the vertical range the top and
    /// bottom. Pending updates are flushed first.
    /// </summary>
    protected Rect InnerBounds
    {
        get
        {
            ProcessPendingUpdates();
            Point horzRange = horzSize.Range;
            Point vertRange = vertSize.Range;
            return Rect.FromEdges(horzRange.X,
                                  vertRange.X,
                                  horzRange.Y,
                                  vertRange.Y);
        }
    }

    /// <summary>
    /// Takes the maximum of the base value and the ZOrder of fractional-fill children whose top
    /// margin equals the inner top. A positive result then gets the border top added; for example,
    /// child 12 and border top 4 give 16, while an all-zero result stays 0. InvalidateBounds is
    /// re-read, and so re-flushed, on every iteration.
    /// </summary>
    protected override int ComputeZOrder()
    {
        int result = base.ComputeZOrder();
        for (int i = 0; i < children.Count; i++)
        {
            GuiComponent child = children.GetAt(i);
            if ((child.DockFlags & TextFlags.AxisVerticalMask) == TextFlags.AxisMeasureFillAmountFractional &&
                child.Margin.Top == InnerBounds.Top)
                result = MathUtil.Max(result, child.ZOrder);
        }
        if (result > 0)
            result += BaseGeometry.Top;
        return result;
    }

    protected virtual Margin CreateGeometry()
    {
        return borders;
    }

    /// <summary>
    /// Result is the larger of MaxSize, the resolved style size and both axis minimum sizes.
    /// </summary>
    protected override Size2 ComputePosition()
    {
        Size2 size = MaxSize;
        size = size.Max(StyleProperties.Instance.Resolve(this));
        return size.Max(horzSize.MinimumSize, vertSize.MinimumSize);
    }

    /// <summary>
    /// Input goes only to the focused child; with none, it is unhandled.
    /// </summary>
    protected override bool TryHandleInput(ShaderOperand input)
    {
        return focusedChild != null && focusedChild.Dispatch(input);
    }

    /// <summary>
    /// Coordinates are first shifted by the scroll position. While a button is down, the first
    /// hovered child captures the pointer: the point is clamped into its bounds and captureOffset
    /// keeps the shift. Each child under the point gets an enter event if it was not hovered and
    /// then the shifted input, for example point (35,12) reaching a child at (30,10) as (5,2). A
    /// hovered child the point has left gets a leave event. The returned value comes from the last
    /// child containing the point.
    /// </summary>
    protected override bool HandleFocusInput(ShaderOperand input)
    {
        ProcessPendingUpdates();
        bool handled = false;
        ShaderOperand scrolled = input.Offset(ScrollX, ScrollY);
        Size2 point = scrolled.Position;
        Size2 captureOffset = Size2.Zero;
        if ((scrolled.Flags & CodeFlags.ButtonMask) != 0)
        {
            for (int i = 0; i < children.Count; i++)
            {
                GuiComponent hovered = children.GetAt(i);
                if (hovered.IsEffectivelyHovered)
                {
                    point = hovered.Bounds.Clamp(point);
                    captureOffset = point.Subtract(scrolled.Position);
                    break;
                }
            }
        }
        for (int i = 0; i < children.Count; i++)
        {
            GuiComponent child = children.GetAt(i);
            Size2 origin = child.Bounds.Location;
            if (child.Bounds.Contains(point.X, point.Y))
            {
                if (!child.IsEffectivelyHovered)
                    child.Dispatch(ShaderOperand.CreateWithFirst(point.Subtract(origin)));
                handled = child.Dispatch(scrolled.Offset(captureOffset.X - origin.X, captureOffset.Y - origin.Y));
            }
            else if (child.IsEffectivelyHovered)
            {
                child.Dispatch(ShaderOperand.CreateWithSecond(point.Subtract(origin)));
            }
            if (children == null)
                return handled;
        }
        return handled;
    }

    protected override void ReleaseResources()
    {
        if (children != null)
        {
            // Children are detached from a copied array and only then disposed together. The list
            // is nulled afterwards.
            GuiComponent[] items = children.ToArray();
            foreach (GuiComponent item in items)
                item.parent = null;
            DisposableHelper<GuiComponent>.DisposeArray(items);
            children = null;
        }
        focusedChild = null;
        renderContext = null;
        layoutState = null;
        horzSize = null;
        vertSize = null;
        base.ReleaseResources();
    }

    protected override void Draw(RenderContext painter)
    {
        ProcessPendingUpdates();
        for (int i = 0; i < children.Count; i++)
        {
            GuiComponent child = children.GetAt(i);
            Size2 offset = child.Bounds.Location;
            // Each child is drawn in its own coordinates and clipped to its size. PopClip and the
            // reverse translation run even when the clip is empty, so the painter ends each
            // iteration as it began.
            painter.Translate(offset);
            if (painter.PushClip(0, 0, child.Width, child.Height))
                child.Mark(painter);
            painter.PopClip();
            painter.Translate(offset.Negate());
        }
    }

    protected override void BuildRenderTargets()
    {
        base.BuildRenderTargets();
        for (int i = 0; i < children.Count; i++)
            children.GetAt(i).EnsureLayout();
    }

    /// <summary>
    /// A negative span means the whole inner width or height. Both corners are clamped into the
    /// inner range and mapped to pixel offsets by the axis layouts. For example, with border left
    /// 2, GetOffset(1)=10 and GetOffset(3)=40, column 1 with span 2 gives x 12 and width 40-12+2 =
    /// 30.
    /// </summary>
    [HotPath]
    protected Rect GetCellBounds(int column, int row, int columnSpan = 1, int rowSpan = 1)
    {
        Rect inner = InnerBounds;
        if (columnSpan < 0)
            columnSpan = inner.Width;
        if (rowSpan < 0)
            rowSpan = inner.Height;
        Size2 first = inner.Clamp(column, row);
        Size2 last = inner.Clamp(column + columnSpan - 1, row + rowSpan - 1);
        int x = horzSize.GetOffset(first.X) + borders.Left;
        int y = vertSize.GetOffset(first.Y) + borders.Top;
        return Rect.Create(x, y,
                           horzSize.GetOffset(last.X + 1) - x + borders.Left,
                           vertSize.GetOffset(last.Y + 1) - y + borders.Top);
    }

    protected internal override void OnAttached()
    {
        // focusedChild is cleared before the former child's OnAttached runs, so that call sees
        // this panel with no active child.
        if (focusedChild == null)
            return;
        GuiComponent previous = focusedChild;
        focusedChild = null;
        previous.OnAttached();
    }

    protected internal override void OnRenderContextChanged(RenderContext context)
    {
        base.OnRenderContextChanged(context);
        for (int i = 0; i < children.Count; i++)
            children.GetAt(i).OnRenderContextChanged(context);
    }

    protected internal override void ResetHover()
    {
        base.ResetHover();
        for (int i = 0; i < children.Count; i++)
            children.GetAt(i).ResetHover();
    }

    protected override bool SetLayout(Rect bounds, Size2 size)
    {
        // A stretched axis takes its size from the bounds; otherwise it uses the requested size.
        // Arrange is invalidated on both axes only when the base accepts the layout.
        Size2 effective = new Size2(horzSize.IsStretched ? bounds.Width : size.X,
                                    vertSize.IsStretched ? bounds.Height : size.Y);
        if (!base.SetLayout(bounds, effective))
            return false;
        horzSize.Invalidate(CaseKind.InvalidateArrange);
        vertSize.Invalidate(CaseKind.InvalidateArrange);
        return true;
    }

    internal override bool TryHandleEvent(ShaderOperand e)
    {
        // The first visible, non-Removed child that handles the event wins; the panel itself
        // handles the event only if none does.
        for (int i = 0; i < children.Count; i++)
        {
            GuiComponent child = children.GetAt(i);
            if (child.Visibility != ResultKind.Removed)
            {
                if (child.TryHandleEvent(e))
                    return true;
                if (children == null)
                    return false;
            }
        }
        return base.TryHandleEvent(e);
    }

    internal void SetActiveChild(GuiComponent child)
    {
        // The request is forwarded up first, so every ancestor points at the branch holding the
        // new child. The previous child is notified before the new one.
        if (object.ReferenceEquals(child, focusedChild))
            return;
        GuiComponent previous = focusedChild;
        if (parent != null)
            parent.SetActiveChild(this);
        focusedChild = child;
        if (previous != null)
            previous.OnAttached();
        focusedChild.OnAttached();
    }

    internal override void OnChildInvalidated()
    {
        if (focusedChild == null)
            return;
        focusedChild.OnChildInvalidated();
        GuiComponent previous = focusedChild;
        focusedChild = null;
        previous.OnAttached();
    }

    /// <summary>
    /// None is ignored. During validation, the kind is queued, keeping the strongest one. Otherwise
    /// cached values are flagged, kinds at or above InvalidateMeasure propagate to the parent, and
    /// both axes are invalidated before MarkDirty.
    /// </summary>
    internal void InvalidateLayout(CaseKind kind)
    {
        if (kind == CaseKind.None)
            return;
        if (hasChanged)
        {
            if (kind > pendingInvalidateFlags)
                pendingInvalidateFlags = kind;
            return;
        }
        zOrderDirty = true;
        cachedSizeDirty = true;
        positionDirty = true;
        cachedSizeValid = true;
        if (parent != null && kind >= CaseKind.InvalidateMeasure)
            parent.InvalidateLayout(kind);
        horzSize.Invalidate(kind);
        vertSize.Invalidate(kind);
        MarkDirty();
    }

    /// <summary>
    /// The dirty mark is pushed recursively to every child.
    /// </summary>
    internal override void MarkLayoutDirty()
    {
        base.MarkLayoutDirty();
        for (int i = 0; i < children.Count; i++)
            children.GetAt(i).MarkLayoutDirty();
    }

    /// <summary>
    /// Selector returned by Theme for every Panel that does not override it.
    /// </summary>
    public static readonly StyleSelector ContainerName = new StyleSelector("Container");
}
