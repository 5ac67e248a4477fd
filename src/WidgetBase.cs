using System;
using System.ComponentModel;

internal abstract partial class WidgetBase : DisposableBase, IDocumentNode, Disposable, IDisposableResource, IDisposable, IHitTest, IRenderEvents, IRunnable, IStartable, IMarker, IChangeSource, IDispatcher, StateBase, IFactory, IBindable, IFlagSetter, IHandler, IAudioObserver, IContentHolder, INamedItem2, IPropertyBag
{
    protected CompositeHandler Pipeline;
    protected IElementNode Display;
    protected RenderContext Context;
    protected IDispatchVisitor InputSource;
    protected CodeFlags ActiveFlags;
    protected Size2 LastPointer;
    protected IAudioSource Focus;
    protected int Layer;
    protected IListingModel Listener;
    protected Size2 Size;
    protected IPanel Host;

    /// <summary>
    /// Gets the widgets registered with the widget definition.
    /// </summary>
    public static IBinder<IDocumentNode> RegisteredWidgets
    {
        get
        {
            return WidgetDefinition.Instance.GetInstance();
        }
    }

    /// <summary>
    /// Describes the settings of the widget.
    /// </summary>
    [Hook]
    public virtual ConfigValue ToConfig()
    {
        return ConfigValue.EmptyValue;
    }

    /// <summary>
    /// Gets the partition in which the widget should be displayed.
    /// </summary>
    [Browsable(false)]
    public Rect Region
    {
        get
        {
            return m_Bounds;
        }
    }

    /// <summary>
    /// Gets or sets the target quadrant partition that the widget is displayed in.
    /// </summary>
    [Browsable(false)]
    public virtual ISliceSource Viewport
    {
        get
        {
            return m_Quadrant;
        }
        set
        {
            if (value == m_Quadrant)
            {
                return;
            }

            m_Quadrant = value;
            // One below the source version, so the next m_UpdateRegion always recomputes the
            // bounds for the new viewport.
            m_QuadrantVersion = m_Quadrant.Version - 1;

            if (Context != null)
            {
                // Without a render context there is no size yet. The region is recomputed when
                // TrySetSize is called.
                m_UpdateRegion();
            }
        }
    }

    /// <summary>
    /// Gets the label of the widget.
    /// </summary>
    [Hook]
    public virtual string Label
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Gets what, if any, causes the widget to consume event input.
    /// </summary>
    [Browsable(false)]
    public virtual ChangeKind Alignment
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Gets the bounds of the widget.
    /// This is the content of the host panel if there is one, otherwise <see cref="Region"/>.
    /// </summary>
    public Rect EffectiveRegion
    {
        get
        {
            if (Host != null)
            {
                return Host.Content;
            }

            return Region;
        }
    }

    /// <summary>
    /// Gets or sets the settings path where the properties of this widget and its subwidgets will be stored.
    /// </summary>
    [Browsable(false)]
    public FilePath SettingsPath
    {
        get
        {
            return m_SettingsPath;
        }
        set
        {
            // Changes are ignored once State is nonzero.
            if (State != 0)
            {
                return;
            }

            FilePath path = FilePath.OrElse(value, null);
            // A path for which NamesNothing holds is stored as null, and ResolveSettings then throws for
            // it.
            path = path.NamesNothing ? null : path.NormalForm;
            m_SettingsPath = path;
        }
    }

    /// <summary>
    /// Returns true if the widget is modal.
    /// </summary>
    [Hook]
    [Browsable(false)]
    public virtual bool IsModal
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Handles input or passes it to the child widgets.
    /// </summary>
    public virtual bool Dispatch(ShaderOperand input)
    {
        // Translate the input to the bounds of the underlying surface.
        Rect surfaceBounds = Region;
        // Both bounds are set before queueing, so the queue translates and limits this input
        // against the current region.
        m_InputQueue.Bounds = surfaceBounds;
        m_InputQueue.LimitBounds = EffectiveRegion;
        m_InputQueue.QueueFiltered(input);

        bool invalidated = false;
        for (; ;)
        {
            ShaderOperand translatedInput = m_InputQueue.Dequeue();
            // A stage of 0 means the queue is drained. The result is true if any input in this
            // batch was handled.
            if (translatedInput.Stage == 0)
            {
                return invalidated;
            }

            // Keep track of the keys and mouse buttons that are held down.
            CodeFlags mouseButtons = InputNames.KeyModifierFlag(translatedInput.Register)
                | InputNames.MouseButtonFlag(translatedInput.Slot);
            // Flags set on a press are cleared on the matching release, so ActiveFlags holds only
            // what is still held down.
            if (mouseButtons != 0)
            {
                if (translatedInput.Stage == ProcessingStage.Press)
                {
                    ActiveFlags |= mouseButtons;
                }
                if (translatedInput.Stage == ProcessingStage.Release)
                {
                    ActiveFlags &= ~mouseButtons;
                }
            }

            // Keep track of the last pointer position.
            if (translatedInput.IsSlotOperand)
            {
                LastPointer = translatedInput.First;
            }

            // Pass the input to the child handlers.
            if (Pipeline.Dispatch(translatedInput.IsAt(surfaceBounds.CornerMinXMinY)))
            {
                invalidated = true;
                continue;
            }

            // Handle input in subclass.
            if (HandleEvent(translatedInput))
            {
                invalidated = true;
                continue;
            }

            // A key press without modifiers drops the focus.
            if (translatedInput.IsRegister(KeyCode.Escape, 0))
            {
                if (m_HasFocus)
                {
                    // Connect also clears m_HasAttention, so the per-step repaint in Contains
                    // stops.
                    Connect(new ItemFilter(MarkDirty));
                    invalidated = true;
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Prepares the widget to begin rendering using the specified render target.
    /// </summary>
    /// <param name="surface">The target surface.</param>
    public virtual void Begin(RenderContext surface)
    {
        Context = surface;
        Display = surface.Graphics;
        Pipeline.Begin(surface);
    }

    /// <summary>
    /// Clean up rendering resources and release the render target.
    /// </summary>
    public virtual void End()
    {
        Pipeline.End();

        // Clearing the bounds makes the next region update count as a change.
        m_Bounds = Rect.Empty;
        Context = null;

        Size = Size2.Zero;
        Layer = 0;
    }

    /// <summary>
    /// Sets the size of the surface that the widget is placed in.
    /// </summary>
    /// <param name="size">The size of the surface.</param>
    public void TrySetSize(Size2 size)
    {
        Size = size;
        // The version is invalidated even when the viewport is unchanged, because the new size
        // alone can move the bounds.
        m_Bounds = Rect.Empty;

        m_QuadrantVersion = m_Quadrant.Version - 1;
        m_UpdateRegion();

        Pipeline.TrySetSize(size);
    }

    /// <summary>
    /// Sets the layer of the widget.
    /// </summary>
    /// <param name="layer">The layer of the widget.</param>
    public virtual void Reserve(int layer)
    {
        Layer = layer;
        Pipeline.Reserve(Layer = layer);
    }

    /// <summary>
    /// Tries to reactivate the widget.
    /// </summary>
    /// <returns>True if the widget could be reactivated.</returns>
    public virtual bool Validate()
    {
        if (!this.TryReactivate())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sets the input source.
    /// </summary>
    public virtual void SetInputSource(IDispatchVisitor inputSource)
    {
        InputSource = inputSource;
        m_UpdateInterestContext();
    }

    /// <summary>
    /// Removes the input source.
    /// </summary>
    public virtual void Notify()
    {
        InputSource = null;
        m_UpdateInterestContext();
    }

    /// <summary>
    /// Loads configuration settings.
    /// </summary>
    [Hook]
    public virtual void LoadState(ArrayReader loader)
    {
    }

    /// <summary>
    /// Saves configuration settings.
    /// </summary>
    [Hook]
    public virtual void SaveState(ArrayBuilder saver)
    {
    }

    /// <summary>
    /// Locates a file.
    /// </summary>
    /// <param name="path">The path of the file.</param>
    /// <returns>The path to use to access the file.</returns>
    public string Resolve(string path)
    {
        // Resolution order is the local resolver, then the host, then the path unchanged.
        if (m_ObjectResolver != null)
        {
            return m_ObjectResolver.Resolve(path);
        }
        if (Host != null)
        {
            return ((IPropertyBag)Host).Resolve(path);
        }

        return path;
    }

    /// <summary>
    /// Sets a file resolution.
    /// </summary>
    /// <param name="localResource">The local path of the file.</param>
    /// <param name="remoteResource">The remote path of the file.</param>
    /// <remarks>
    /// Adds an object resolution in the object resolver.
    /// </remarks>
    public void SetResolution(string localResource, string remoteResource)
    {
        if (m_ObjectResolver == null)
        {
            // The resolver is created on first use and falls back to the current Host.
            m_ObjectResolver = new TextResolver(Host);
        }

        // Add an override in the resolver.
        m_ObjectResolver.Set(localResource, remoteResource);

        // See if we can erase the resolver if it isn't being used anymore.
        if (m_ObjectResolver.CacheCount == 0)
        {
            m_ObjectResolver = null;
        }
    }

    /// <summary>
    /// Sets the focus source.
    /// </summary>
    public virtual void SetStatsTarget(IAudioSource context)
    {
        Focus = context;
    }

    /// <summary>
    /// Removes the focus source.
    /// </summary>
    public virtual void ClearStatsTarget()
    {
        Focus = null;
    }

    /// <summary>
    /// Attaches the widget into the UI.
    /// </summary>
    [Hook]
    public virtual void Render()
    {
        // Do nothing by default.
    }

    /// <summary>
    /// Marks the given surface.
    /// </summary>
    [Hook]
    public virtual void Mark(RenderContext surface)
    {
        // Do nothing by default.
    }

    /// <summary>
    /// Starts the child handlers.
    /// </summary>
    public virtual void Start()
    {
        Pipeline.Start();
    }

    /// <summary>
    /// Sets the listener.
    /// </summary>
    public virtual void Handle(IListingModel intent)
    {
        Listener = intent;
    }

    /// <summary>
    /// Removes the listener.
    /// </summary>
    public virtual void Reset()
    {
        Listener = null;
    }

    /// <summary>
    /// Sets the filter that the input is forwarded to.
    /// </summary>
    public virtual void Connect(ItemFilter zone)
    {
        m_InputForwarder = zone;
        m_HasAttention = false;
    }

    /// <summary>
    /// Loads the state of the widget.
    /// </summary>
    /// <param name="path">The input file path.  If null, uses <see cref="SettingsPath"/>.</param>
    public bool Contains(string path = null)
    {
        try
        {
            // Only TinmanException is caught and logged. Any other exception reaches the caller.
            FilePath settingsPath = SettingsExtensions.LoadSettings(this, path);
            if (settingsPath != null)
            {
                if (global::Logger.mpb(Logger))
                {
                    global::Logger.mpb(Logger, TextBuilder.ConcatWithValue("Loaded settings: ", settingsPath));
                }
                return true;
            }
        }
        catch (TinmanException e)
        {
            if (global::Logger.moz(Logger))
            {
                global::Logger.ReportError(Logger, e);
            }
        }
        return false;
    }

    /// <summary>
    /// Persists the state of the widget.
    /// </summary>
    /// <param name="path">The output file path.  If null, uses <see cref="SettingsPath"/>.</param>
    public bool Matches(string path = null)
    {
        try
        {
            // Only ArchiveIoException is caught here. Other exceptions propagate.
            FilePath settingsPath = SettingsExtensions.SaveSettings(this, path);
            if (settingsPath != null)
            {
                if (global::Logger.mpb(Logger))
                {
                    global::Logger.mpb(Logger, TextBuilder.ConcatWithValue("Saved settings: ", settingsPath));
                }
                return true;
            }
        }
        catch (ArchiveIoException e)
        {
            if (global::Logger.mpd(Logger))
            {
                global::Logger.LogWarning(Logger, e);
            }
        }
        return false;
    }

    /// <summary>
    /// Advances the state and reports whether a repaint is needed.
    /// </summary>
    public virtual bool Contains(float timeStep)
    {
        m_UpdateInterestContext();
        // A repaint request is consumed once: it is read and cleared in the same update.
        bool invalidated = m_RepaintRequestedOnUpdate;
        m_RepaintRequestedOnUpdate = false;

        invalidated |= m_UpdateRegion();
        // Context is used without a null check, so Begin must have been called before this.
        invalidated |= Context.Loader.IsBusy;
        invalidated |= Pipeline.Contains(timeStep);

        // While attention is held, time accumulates and every step requests a repaint.
        if (m_HasAttention)
        {
            m_InteractionElapsed += timeStep;
            invalidated = true;
        }

        return invalidated;
    }

    /// <summary>
    /// Refreshes the widget unless it is locked.
    /// </summary>
    public void SetFlag(bool force)
    {
        // No refresh happens without a host, or while a refresh is already running, which prevents
        // reentry from OnRefresh.
        if (Host == null)
        {
            return;
        }
        if (this.IsLocked)
        {
            return;
        }

        // The finally block releases the lock even when OnRefresh throws, so the widget never
        // stays locked.
        m_Sealed.BeginUpdate();
        try
        {
            OnRefresh(force);
        }
        finally
        {
            m_Sealed.EndUpdate();
        }
    }

    /// <summary>
    /// Binds the widget to the host panel.
    /// </summary>
    public virtual void Bind(IPanel quadrant)
    {
        Host = quadrant;
        if (m_ObjectResolver != null)
        {
            // The resolver's fallback follows the host on both bind and unbind.
            m_ObjectResolver.Fallback = (IPropertyBag)quadrant;
        }
    }

    /// <summary>
    /// Unbinds the widget from the host panel.
    /// </summary>
    public virtual void Unbind()
    {
        Host = null;
        if (m_ObjectResolver != null)
        {
            m_ObjectResolver.Fallback = null;
        }
    }

    /// <summary>
    /// Returns true if the widget is currently refreshing.
    /// </summary>
    protected bool IsLocked
    {
        get
        {
            return m_Sealed.IsLocked;
        }
    }

    protected WidgetBase() : base(true)
    {
        m_Bounds = Rect.Empty;
        m_Quadrant = ViewportBase.Default;

        m_InputQueue = new InputQueue();
        LastPointer = Size2.Zero;
        Size = Size2.Zero;

        Pipeline = new CompositeHandler();
        m_Sealed = new StateStore();
    }

    /// <summary>
    /// Requests a repaint on the next update.
    /// </summary>
    protected void MarkDirty()
    {
        m_RepaintRequestedOnUpdate = true;
    }

    /// <summary>
    /// Releases resources associated with this object.
    /// </summary>
    protected override void ReleaseResources()
    {
        m_Quadrant = null;
        m_InputQueue = null;
        Pipeline = null;
        Display = null;
        Context = null;
        m_Sealed = null;
        InputSource = null;
        m_ObjectResolver = null;
        Listener = null;
        m_InputForwarder = null;
        m_SettingsPath = null;
        Host = null;
        Focus = null;

        base.ReleaseResources();
    }

    /// <summary>
    /// Handles input that the child handlers did not take.
    /// </summary>
    [Hook]
    protected virtual bool HandleEvent(ShaderOperand input)
    {
        return false;
    }

    /// <summary>
    /// Performs the work of refreshing.
    /// </summary>
    [Hook]
    protected virtual void OnRefresh(bool force)
    {
    }

    protected FilePath ResolveSettings(string fileName)
    {
        return ResolveSettings(FilePath.ParseText(fileName));
    }

    protected FilePath ResolveSettings(FilePath path)
    {
        // Any use of a settings file requires SettingsPath to be set first.
        if (m_SettingsPath == null)
        {
            throw ArchiveIoException.ForFileError("Widget.Settings", "Settings path has not been specified.");
        }

        FilePath effectivePath = m_SettingsPath
            .AppendPath(path)
            .NormalForm;
        FilePath directory;
        // The parent directory is created so that the caller can write the file straight away.
        if ((directory = effectivePath.GetParentFolder()) != null)
        {
            PathExtensions.CreateDirectory(directory);
        }
        return effectivePath;
    }

    [Hook]
    protected virtual void OnSizeChanged(Size2 size)
    {
    }

    private void m_UpdateInterestContext()
    {
        // The pipeline holds the input source only while there is one and the host is absent or
        // not ready. The flag makes attach and detach run once per transition, not on every
        // update.
        if (InputSource != null
            && (Host == null
                || !Host.IsReady))
        {
            if (!m_FullscreenInterestContext)
            {
                m_FullscreenInterestContext = true;
                Pipeline.Connect(InputSource);
            }
        }
        else
        {
            if (m_FullscreenInterestContext)
            {
                m_FullscreenInterestContext = false;
                Pipeline.Notify();
            }
        }
    }

    private bool m_UpdateRegion()
    {
        int version = m_Quadrant.Version;
        // An unchanged version means no work, and false is returned.
        if (m_QuadrantVersion == version)
        {
            return false;
        }

        m_QuadrantVersion = version;

        Rect newBounds = m_Quadrant.GetBounds(Size.X, Size.Y);
        // A rectangle for which IsEmpty holds is replaced by the reset value.
        if (newBounds.IsEmpty)
        {
            newBounds = Rect.Empty;
        }

        bool geometryChanged = !m_Bounds.Equals(newBounds);
        // OnSizeChanged and the repaint run only when Size changes. A move with the same Size
        // still returns true but skips OnSizeChanged.
        bool layoutChanged = !m_Bounds.Size.Equals(newBounds.Size);
        m_Bounds = newBounds;

        if (layoutChanged)
        {
            OnSizeChanged(newBounds.Size);
            MarkDirty();
        }
        return geometryChanged;
    }

    // Try to save the screenshot to the settings directory or else
    // to the current directory.
    private bool m_ScreenshotToFile(ColorBuffer dispatcher)
    {
        try
        {
            // Spaces and colons from the timestamp are replaced, because colons are not allowed in
            // Windows file names.
            string screenshotFile = TextBuilder.CreateParser("screenshot.#.bmp").njh(PlatformInfo.UtcTimestamp, (TextEscaper)null).Replace(' ', '_').Replace(':', '-');
            FilePath settingsPath = null;
            if (m_SettingsPath != null)
            {
                // This may create the settings directory as a side effect.
                settingsPath = ResolveSettings(screenshotFile);
            }
            else
            {
                settingsPath = FilePath.ScreenshotFolder.ChildPath(screenshotFile).NormalForm;
            }

            if (settingsPath != null)
            {
                dispatcher.SaveImage(settingsPath);
                if (global::Logger.mpb(Logger))
                {
                    global::Logger.mpb(Logger, TextBuilder.ConcatWithValue("Saved screenshot to: ", settingsPath));
                }
                return true;
            }
        }
        catch (Exception e)
        {
            if (global::Logger.mpd(Logger))
            {
                global::Logger.mpd(Logger, ErrorInfo.FromException("Widget.ScreenshotToFile", e).ToString());
            }
        }

        return false;
    }

    private InputQueue m_InputQueue;
    private Rect m_Bounds;
    private ISliceSource m_Quadrant;
    private int m_QuadrantVersion;
    private bool m_FullscreenInterestContext;
    private bool m_RepaintRequestedOnUpdate;
    private StateStore m_Sealed;
    private TextResolver m_ObjectResolver;
    private ItemFilter m_InputForwarder;
    private bool m_HasAttention;
    private bool m_HasFocus;
    private float m_InteractionElapsed;
    private FilePath m_SettingsPath;

    public static readonly LogChannel Logger = LogFactory.GetChannel("Solvedex.Engine.Widgets.Widget");
}
