using System;

internal abstract class ViewportBase : VersionedViewportBase, ISliceSource, ConfigBase
{
    public abstract Rect GetBounds(int width, int height);

    public virtual ISliceSource Slice(int alignLeft, int alignTop, int alignRight, int alignBottom)
    {
        // With all insets zero, the same instance is returned instead of a wrapper.
        if (alignLeft == 0
            && alignTop == 0
            && alignRight == 0
            && alignBottom == 0)
        {
            return this;
        }
        return new OffsetViewport(this, alignLeft, alignTop, alignRight, alignBottom);
    }

    /// <summary>
    /// A partition that represents the full size of its parent widget or the screen.
    /// </summary>
    public static readonly ISliceSource Default = new RootViewport();
}

/// <summary>
/// A partition that follows the content region of its holder.
/// </summary>
internal sealed class RegionTracker : ISliceSource, ConfigBase
{
    /// <summary>
    /// Returns a version number indicating that the partition may have changed for partition owners
    /// to detect it with a primitive comparison.
    /// </summary>
    public int Version
    {
        get
        {
            // The getter bumps the version when the holder's content changes, so a reader gets a
            // changed number without polling the bounds itself.
            Rect quadrant = m_Controller.Content;
            if (!quadrant.Equals(m_Bounds))
            {
                m_Version += 1;
                m_Bounds = quadrant;
            }

            return m_Version;
        }
    }

    /// <summary>
    /// Computes the partition to use to position the partition in the current space.
    /// </summary>
    public Rect GetBounds(int width, int height)
    {
        Rect parentQuadrant = m_Controller.Content;
        // When IsEmpty holds for the holder's content, the whole surface is used.
        if (!parentQuadrant.IsEmpty)
        {
            return parentQuadrant;
        }
        return Rect.FromSize(0, 0, width, height);
    }

    /// <summary>
    /// Realigns the partition.
    /// </summary>
    /// <param name="alignLeft">Shifts the left alignment</param>
    /// <param name="alignTop">Shifts the top alignment</param>
    /// <param name="alignRight">Shifts the right alignment</param>
    /// <param name="alignBottom">Shifts the bottom alignment</param>
    /// <returns>The partition.</returns>
    public ISliceSource Slice(int alignLeft, int alignTop, int alignRight, int alignBottom)
    {
        if (alignLeft == 0
            && alignTop == 0
            && alignRight == 0
            && alignBottom == 0)
        {
            return this;
        }
        return new OffsetViewport(this, alignLeft, alignTop, alignRight, alignBottom);
    }

    private Rect m_Bounds;
    private readonly IContentHolder m_Controller;
    private int m_Version;
}

/// <summary>
/// Describes default spaces.
/// </summary>
[Singleton]
internal sealed class RootViewport : ViewportBase
{
    public override Rect GetBounds(int width, int height)
    {
        return Rect.FromSize(0, 0, width, height);
    }
}

/// <summary>
/// Describes a fractional (or integral) division within a parent space.
/// Useful for splitting up a screen or single partition into three or more quadrant
/// spaces.
/// </summary>
internal sealed class GridCellViewport : ViewportBase
{
    public override Rect GetBounds(int width, int height)
    {
        Rect parent = m_Quadrant.GetBounds(width, height);
        Size2 lower;
        Size2 upper;
        // With direction 0, edges are proportional. For width 100 and divisor 3 the cells start at
        // 0, 33 and 66, with widths 33, 33 and 34.
        if (m_Direction == 0)
        {
            // Compute inclusive range for lower and exclusive for upper.
            lower = new Size2(parent.Width * m_Offset / m_Divisor, parent.Height * m_Axis / m_OverallExtent);
            upper = new Size2(parent.Width * (m_Offset + 1) / m_Divisor, parent.Height * (m_Axis + 1) / m_OverallExtent);
        }
        else
        {
            int effectiveWidth = parent.Width;
            int effectiveHeight = parent.Height;
            // A positive direction rounds the cell size up: (100+2)/3 = 34, so the cells start at
            // 0, 34 and 68, and the last one ends at 102, past the parent. A negative direction
            // rounds down to 33 and leaves 1 pixel unused.
            if (m_Direction > 0)
            {
                effectiveWidth += m_Divisor - 1;
                effectiveHeight += m_OverallExtent - 1;
            }
            effectiveWidth /= m_Divisor;
            effectiveHeight /= m_OverallExtent;

            // Compute exclusive range for both upper and lower.
            lower = new Size2(effectiveWidth * m_Offset, effectiveHeight * m_Axis);
            upper = new Size2(effectiveWidth * (m_Offset + 1), effectiveHeight * (m_Axis + 1));
        }

        // Cell offsets are relative to the parent's origin.
        return Rect.FromSize(parent.MinX + lower.X, parent.MinY + lower.Y, upper.X - lower.X, upper.Y - lower.Y);
    }

    protected override int FollowedSliceVersion
    {
        get
        {
            return m_Quadrant.Version;
        }
    }

    private readonly ISliceSource m_Quadrant;
    private readonly int m_Divisor;
    private readonly int m_OverallExtent;
    private readonly int m_Direction;
    private readonly int m_Offset;
    private readonly int m_Axis;
}

internal sealed class OffsetViewport : ViewportBase
{
    /// <summary>
    /// Computes the partition to use to position the partition in the current space.
    /// </summary>
    public override Rect GetBounds(int width, int height)
    {
        Rect parentQuadrant = m_Quadrant.GetBounds(width, height);
        // Note the argument order: top before left, and bottom before right.
        parentQuadrant = Rect.FromCorners(parentQuadrant.CornerMinXMinY.AddYX(m_InnerTop, m_InnerLeft),
            parentQuadrant.CornerMaxXMaxY.SubtractYX(m_InnerBottom, m_InnerRight));
        return parentQuadrant;
    }

    /// <summary>
    /// Realigns the parent space with the combined insets.
    /// </summary>
    /// <param name="alignLeft">Shifts the left alignment</param>
    /// <param name="alignTop">Shifts the top alignment</param>
    /// <param name="alignRight">Shifts the right alignment</param>
    /// <param name="alignBottom">Shifts the bottom alignment</param>
    /// <returns>The partition.</returns>
    public override ISliceSource Slice(int alignLeft, int alignTop, int alignRight, int alignBottom)
    {
        // Insets are summed and applied to the parent, so repeated slicing never nests wrappers.
        // For example, Slice(2,0,0,0) followed by Slice(-2,0,0,0) returns the parent itself.
        alignLeft += m_InnerLeft;
        alignTop += m_InnerTop;
        alignRight += m_InnerRight;
        alignBottom += m_InnerBottom;
        if (alignLeft == 0
            && alignTop == 0
            && alignRight == 0
            && alignBottom == 0)
        {
            return m_Quadrant;
        }
        return m_Quadrant.Slice(alignLeft, alignTop, alignRight, alignBottom);
    }

    protected override int FollowedSliceVersion
    {
        get
        {
            return m_Quadrant.Version;
        }
    }

    internal OffsetViewport(ISliceSource quadrant, int innerLeft, int innerTop, int innerRight, int innerBottom)
    {
        m_Quadrant = quadrant;
        m_InnerLeft = innerLeft;
        m_InnerTop = innerTop;
        m_InnerBottom = innerBottom;
        m_InnerRight = innerRight;
    }

    private readonly int m_InnerRight;
    private readonly ISliceSource m_Quadrant;
    private readonly int m_InnerTop;
    private readonly int m_InnerBottom;
    private readonly int m_InnerLeft;
}

/// <summary>
/// Describes an aspect-ratio parittion.
/// </summary>
internal sealed class SplitViewport : ViewportBase
{
    public override Rect GetBounds(int width, int height)
    {
        Rect parentQuadrant = m_Quadrant.GetBounds(width, height);
        // A wide or square parent is split left and right at Center. A tall parent is split top and
        // bottom. The second part includes the far edge, hence the +1.
        if (parentQuadrant.Width >= parentQuadrant.Height)
        {
            if (m_SquaringVertically)
            {
                return Rect.FromSize(parentQuadrant.MinX, parentQuadrant.MinY, parentQuadrant.Center.X - parentQuadrant.MinX, parentQuadrant.Height);
            }
            return Rect.FromSize(parentQuadrant.Center.X, parentQuadrant.MinY, parentQuadrant.MaxX - parentQuadrant.Center.X + 1, parentQuadrant.Height);
        }
        if (m_SquaringVertically)
        {
            return Rect.FromSize(parentQuadrant.MinX, parentQuadrant.MinY, parentQuadrant.Width, parentQuadrant.Center.Y - parentQuadrant.MinY);
        }
        return Rect.FromSize(parentQuadrant.MinX, parentQuadrant.Center.Y, parentQuadrant.Width, parentQuadrant.MaxY - parentQuadrant.Center.Y + 1);
    }

    protected override int FollowedSliceVersion
    {
        get
        {
            return m_Quadrant.Version;
        }
    }

    private readonly ISliceSource m_Quadrant;
    private readonly bool m_SquaringVertically;
}

/// <summary>
/// Describes the configuration schema of widgets.
/// </summary>
internal sealed class WidgetDefinition : ConfiguratorObject<IDocumentNode>
{
    public override ConfigType Schema
    {
        get
        {
            return m_Schema;
        }
    }

    /// <summary>
    /// Builds the widget schema.
    /// </summary>
    [Constructor]
    public WidgetDefinition()
    {
        m_Schema = ClassType.NewBuilder("Solvedex.Widget", (TinmanModule)ResourcePackage.Instance)
            .With()
            .WithConfigurator((IResolverFactory)this)
            .Field("settings", ConfigType.FilePathType, (string)null)
            .BuildClass();
    }

    private readonly ClassType m_Schema;

    internal static readonly SingletonBase<WidgetDefinition> Instance = new DefaultSingleton<WidgetDefinition>();
}

/// <summary>
/// A panel that emits widget events.
/// </summary>
internal sealed class EventSource : Panel, ITaggedText
{
    /// <summary>
    /// Gets all event signals emitted by this object.
    /// </summary>
    public ITypedNotifier<FieldDescriptor> Events
    {
        get
        {
            return m_Signal;
        }
    }

    /// <summary>
    /// Gets or sets the label of the event source.
    /// </summary>
    public string Label
    {
        get
        {
            return m_Order;
        }
        set
        {
            m_Order = StringUtil.kof(value, "");
        }
    }

    /// <summary>
    /// Sets the value to be associated with event signal objects.
    /// </summary>
    public object Payload
    {
        set
        {
            m_Value = value;
        }
    }

    /// <summary>
    /// Creates a builder for the event source.
    /// </summary>
    [Factory]
    [Configure]
    public static EventSourceBuilder Create()
    {
        return new EventSourceBuilder();
    }

    /// <summary>
    /// Builds an instance of the event source.
    /// </summary>
    public EventSource()
    {
        m_Signal = new TypedChangeNotifier<FieldDescriptor>();
    }

    protected override void ReleaseResources()
    {
        if (m_Signal != null)
        {
            // If nothing was emitted before release, listeners still get one signal of 0.
            if (!m_Emitted)
            {
                this.Emit(0, null);
            }
            m_Signal.Dispose();
            m_Signal = null;
        }

        m_Order = null;
        host = null;
        m_Value = null;
        name = null;

        base.ReleaseResources();
    }

    /// <summary>
    /// Emits the widget event.
    /// </summary>
    internal void Emit(TransitionKind signal, object value)
    {
        // The emitted flag is set first, so the release path never sends a second final signal.
        m_Emitted = true;
        m_Signal.NotifyTyped(new FieldDescriptor(name, signal, value, m_Value));
    }

    [Borrowed]
    private TypedChangeNotifier<FieldDescriptor> m_Signal;
    private bool m_Emitted;
    internal string name;
    private string m_Order;
    private object m_Value;
    internal IPanel host;
}

/// <summary>
/// Describes a helper class to instantiate an event source.
/// </summary>
internal sealed class EventSourceBuilder : DisposableBase
{
    /// <summary>
    /// Constructs an event source.
    /// </summary>
    /// <returns>The constructed event source.</returns>
    [Factory]
    [Configure]
    [Releases]
    public EventSource Build()
    {
        EventSource widgetEmitter = (EventSource)m_EmitterBase.TryAcquire();
        for (int i = 0; i < m_EmitBases.Length; ++i)
        {
            if (m_EmitBases[i] != null)
            {
                // Slot 0 is aligned left and slot 1 right. Empty slots are skipped.
                CheckBox emitBase = (CheckBox)m_EmitBases[i].TryAcquire();
                widgetEmitter.AddChild(emitBase,
                    Constraint.Create(i, m_LaneExtent, 1, 1)
                    .WithAlignment(i == 0 ? TextFlags.Left : TextFlags.Right)
                    .WithWidth(BindMode.Fill)
                    .WithPaddingSides(5, 2, 2, 2));

                // Slot i emits signal i+1. Only the Down signal carries m_This.
                TransitionKind emitType = (TransitionKind)(i + 1);
                emitBase.Children.AddTypedObserver(
                    new EventForwarder(widgetEmitter, emitType, emitType == TransitionKind.Down ? m_This : null));
            }
        }
        // The builder disposes itself, so it cannot be reused after Build.
        Dispose();

        return widgetEmitter;
    }

    /// <summary>
    /// Adds a component to the event source.
    /// </summary>
    [Configure]
    [Releases]
    public EventSourceBuilder Add([Borrowed] GuiComponent emitBase)
    {
        // Each added component takes the next row, and the lane count then sizes the button cells.
        emitBase.Margin = Rect.FromSize(0, m_LaneExtent++, 2, 1);
        m_EmitterBase.AddChild(emitBase);
        return this;
    }

    /// <summary>
    /// Adds an event listener to the event source.
    /// </summary>
    [Configure]
    [Releases]
    public EventSourceBuilder Subscribe(TypedCallback<FieldDescriptor> listener)
    {
        m_EmitterBase.Events.AddTypedHandler(listener);
        return this;
    }

    /// <summary>
    /// Builds the event source and passes it to the given panel.
    /// </summary>
    [Releases]
    public void BuildInto(IPanel owner, OpenMode heedLimits, string order = null)
    {
        // Build disposes this builder before the owner receives the event source.
        owner.Open(Build(), heedLimits, order);
    }

    /// <summary>
    /// Sets the label of the event source.
    /// </summary>
    [Configure]
    [Releases]
    public EventSourceBuilder WithLabel(string order)
    {
        m_EmitterBase.Label = order;
        return this;
    }

    /// <summary>
    /// Adds a value to any event signal to be emitted.
    /// </summary>
    [Configure]
    [Releases]
    public EventSourceBuilder WithPayload(object value)
    {
        m_EmitterBase.Payload = value;
        return this;
    }

    protected override void ReleaseResources()
    {
        if (m_EmitBases != null)
        {
            DisposableHelper<CheckBox>.DisposeArray(m_EmitBases);
            m_EmitBases = null;
        }
        if (m_EmitterBase != null)
        {
            m_EmitterBase.Dispose();
            m_EmitterBase = null;
        }

        m_This = null;
        base.ReleaseResources();
    }

    internal EventSourceBuilder() : base(false)
    {
        m_EmitterBase = new EventSource();
        m_EmitBases = new CheckBox[2];
    }

    [Borrowed]
    private CheckBox[] m_EmitBases;
    [Borrowed]
    private EventSource m_EmitterBase;
    private int m_LaneExtent;
    private object m_This;
}

/// <summary>
/// Describes a listener that converts component signals
/// to events of the event source.
/// </summary>
internal sealed class EventForwarder : ITypedChangeHandler<GuiComponent>
{
    /// <summary>
    /// Posts the widget event based on the event signal.
    /// </summary>
    public void NotifyTyped(GuiComponent @object)
    {
        m_EmitterBase.Emit(m_Signal, m_Value);
    }

    /// <summary>
    /// Builds an event listener.
    /// </summary>
    internal EventForwarder(EventSource emitterBase, TransitionKind signal, object value)
    {
        m_EmitterBase = emitterBase;
        m_Signal = signal;
        m_Value = value;
    }

    private readonly TransitionKind m_Signal;
    private readonly EventSource m_EmitterBase;
    private readonly object m_Value;
}
