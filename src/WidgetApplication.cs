using System;

/// <summary>
/// Renders a set of widgets on a surface and forwards user input to them.
/// The widget under the pointer receives the input.
/// </summary>
internal sealed partial class WidgetApplication : WidgetBase
{

    public static readonly LogChannel logger = LogFactory.GetChannel("Solvedex.Engine.Widgets.WidgetApplication");

    /// <summary>
    /// Creates an instance of a WidgetApplication.
    /// </summary>
    /// <param name="fps">The number of times per second to update the widgets.</param>
    public WidgetApplication(int fps = 100)
    {
        m_Fps = fps;
        m_InputPivot = Size2.Zero;
        m_Widgets = new ArrayList<IDocumentNode>(12);
        m_AdaptToSurface = new WidgetGui();
    }

    /// <summary>
    /// Target frames per second to use to paint the surface.
    /// </summary>
    public sealed override int DefaultPriority
    {
        get
        {
            return m_Fps;
        }
    }

    /// <summary>
    /// Describes the settings to use for the widget for loading, saving and binding.
    /// </summary>
    public override ConfigValue ToConfig()
    {
        WidgetConfigParser parser = WidgetConfigParser.Factory.GetInstance();
        ConfigValue activeWidgetBindGroup = parser.Schema.DefaultValue();
        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            activeWidgetBindGroup.Elements.AddEntry().CopyFrom(m_Widgets.GetAt(i).ToConfig());
        }

        return parser.widgetSchema.MakeValue().NewInstance()
            .SetLong("fps", DefaultPriority)
            .SetChild("widget", activeWidgetBindGroup)
            .Resolve(this);
    }


    /// <summary>
    /// Handles input or passes it to the child widgets.
    /// </summary>
    public override bool Dispatch(ShaderOperand input)
    {
        // Without an input source no input is handled.
        if (Window == null)
        {
            return false;
        }

        // Save the settings when the application changes state.
        if (input.Stage == ProcessingStage.IdentityChange)
        {
            // Settings are saved before the state-change input is dispatched.
            m_Save();
        }

        // Keep track of input pivot.
        if (input.IsSlotOperand && !Window.IsDragging)
        {
            m_InputPivot = input.First;
        }

        // First translate the input to the widget's local space.
        ShaderOperand localInput;
        // Synchronize input passes through untranslated.
        if (m_ActiveWidget == null || input.Stage == ProcessingStage.IdentitySynchronize)
        {
            localInput = input;
        }
        else
        {
            localInput = input.IsAt(m_ActiveWidget.Data.Center.Min(input.First));
        }

        // Pass the input to the GUI panel first.
        bool didWork;
        // The GUI panel gets the first chance, except for pointer input while a widget holds the
        // input.
        if (!input.IsSlotOperand || m_ActiveWidget == null)
        {
            didWork = m_AdaptToSurface.Dispatch(localInput);
            if (didWork)
            {
                return true;
            }
        }

        didWork = false;
        // Every widget receives the input, even after one reports work.
        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            didWork |= m_Widgets.GetAt(i).Dispatch(localInput);
        }
        didWork |= m_UpdateInputFocus();

        if (didWork)
        {
            // When a widget did work, the panel is closed.
            m_AdaptToSurface.Close();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets the surface to render to and registers to get resize notifications on it.
    /// </summary>
    public override void Attach(IElementNode targetSurface)
    {
        base.Attach(targetSurface);

        m_Surface = targetSurface.Context;
        m_AdaptToSurface.Begin(m_Surface);
        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            m_Widgets.GetAt(i).Begin(m_Surface);
        }

        // Bind the widgets and load their settings.
        m_UpdateSenderBinding(true);
        m_Load();
    }

    /// <summary>
    /// Resets the current surface and resize notification.
    /// </summary>
    public override void Detach()
    {
        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            m_Widgets.GetAt(i).End();
        }

        m_AdaptToSurface.End();

        if (m_Surface != null)
        {
            m_Surface.Dispose();
            m_Surface = null;
        }

        base.Detach();
    }

    /// <summary>
    /// Sets the focus source on the application and all the widgets.
    /// </summary>
    public override void SetStatsTarget(IAudioSource localizationContext)
    {
        base.SetStatsTarget(localizationContext);

        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            m_Widgets.GetAt(i).SetStatsTarget(localizationContext);
        }
    }

    /// <summary>
    /// Removes the focus source from all the widgets and the application.
    /// </summary>
    public override void ClearStatsTarget()
    {
        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            m_Widgets.GetAt(i).ClearStatsTarget();
        }

        base.ClearStatsTarget();
    }

    /// <summary>
    /// Prepares the widgets and passes their state to the surface.
    /// </summary>
    public override void Render()
    {
        base.Render();

        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            m_Widgets.GetAt(i).Render();
        }

        // The surface lock pairs with the release in finally, including on exceptions.
        m_Surface.Lock();
        try
        {
            for (int i = 0; i < m_Widgets.Length; ++i)
            {
                IDocumentNode widget = m_Widgets.GetAt(i);
                SettingsExtensions.SaveDocument(widget, m_Surface);
            }

            m_Surface.FinishFrame();
            m_AdaptToSurface.Mark(m_Surface);
        }
        finally
        {
            m_Surface.Unlock();
        }
    }

    public override void Start()
    {
        // Widgets are started in reverse order of addition.
        for (int i = m_Widgets.Length - 1; i >= 0; --i)
        {
            m_Widgets.GetAt(i).Start();
        }
    }

    /// <summary>
    /// Sets the listener on the application and all the widgets.
    /// </summary>
    public override void Handle(IListingModel intent)
    {
        base.Handle(intent);

        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            m_Widgets.GetAt(i).Handle(intent);
        }
    }

    public override void Reset()
    {
        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            m_Widgets.GetAt(i).Reset();
        }

        base.Reset();
    }

    /// <summary>
    /// Advances the state one time increment on the application, the GUI panel and the widgets.
    /// </summary>
    public override bool Contains(float timeStep)
    {
        bool didWork = base.Contains(timeStep);
        didWork |= m_AdaptToSurface.Contains(timeStep);

        // Widgets are updated in reverse order. The input focus is then rechecked after all
        // updates.
        for (int i = m_Widgets.Length - 1; i >= 0; --i)
        {
            didWork |= m_Widgets.GetAt(i).Contains(timeStep);
        }

        didWork |= m_UpdateInputFocus();
        return didWork;
    }

    /// <summary>
    /// Adds a widget to the application.
    /// </summary>
    /// <param name="widget">The widget to add.</param>
    public void AddWidget([Borrowed] IDocumentNode widget)
    {
        // A duplicate is disposed and not added again. The caller's reference is gone after this
        // call.
        if (m_Widgets.Contains(widget))
        {
            widget.Dispose();
            return;
        }

        m_Widgets.Add(widget);

        // Send the appropriate context objects.
        if (Focus != null)
        {
            widget.SetStatsTarget(Focus);
        }

        // Send the appropriate context objects.
        if (Listener != null)
        {
            widget.Handle(Listener);
        }

        if (m_Surface != null)
        {
            widget.Begin(m_Surface);
        }

        if (m_SenderBoundToSurface)
        {
            m_UpdateShellBinding(widget, true);
        }
    }

    /// <summary>
    /// Passes the layer to the GUI panel and all the widgets.
    /// </summary>
    public override void SetLayer(int minLines)
    {
        m_AdaptToSurface.Reserve(minLines);
        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            m_Widgets.GetAt(i).Reserve(minLines);
        }
    }

    public override void OnPointerMove(Size2 keyboardLanguageContext)
    {
        m_AdaptToSurface.TrySetSize(keyboardLanguageContext);
        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            m_Widgets.GetAt(i).TrySetSize(keyboardLanguageContext);
        }
    }

    /// <summary>
    /// Relinquishes resources for all the widgets.
    /// </summary>
    protected override void ReleaseResources()
    {
        // Widgets are unbound from the panel before it and they are disposed.
        m_UpdateSenderBinding(false);

        if (m_Widgets != null)
        {
            DisposableHelper<IDocumentNode>.DisposeList(m_Widgets);
            m_Widgets = null;
        }
        if (m_AdaptToSurface != null)
        {
            m_AdaptToSurface.Dispose();
            m_AdaptToSurface = null;
        }
        if (m_Surface != null)
        {
            m_Surface.Dispose();
            m_Surface = null;
        }
        m_ActiveWidget = null;
        m_AttachedWidget = null;

        base.ReleaseResources();
    }

    /// <summary>
    /// Gets the path where the GUI panel settings are stored, if all the widgets agree on a location.
    /// </summary>
    private FilePath m_GuiSettingsPath
    {
        get
        {
            FilePath settingsPath = null;
            for (int i = 0; i < m_Widgets.Length; ++i)
            {
                FilePath widgetSettingsPath;
                // Widgets with no location are skipped. If two locations differ, the result is
                // null and the GUI panel settings are neither loaded nor saved.
                if ((widgetSettingsPath = m_Widgets.GetAt(i).Location) != null)
                {
                    if (settingsPath != null
                        && !settingsPath.Equals(widgetSettingsPath))
                    {
                        return null;
                    }

                    settingsPath = widgetSettingsPath;
                }
            }

            if (settingsPath != null)
            {
                return settingsPath.ChildPath("WidgetGui.json");
            }
            return null;
        }
    }

    private void m_Load()
    {
        // Loading runs only while m_IsLoaded is clear.
        if (m_IsLoaded)
        {
            return;
        }

        m_IsLoaded = true;

        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            m_Widgets.GetAt(i).Contains(null);
        }

        FilePath path;
        if ((path = m_GuiSettingsPath) != null)
        {
            try
            {
                m_AdaptToSurface.LoadState(ArrayBuilder.Load(path));
            }
            catch (TinmanException e)
            {
                if (global::Logger.mpd(logger))
                {
                    global::Logger.LogWarning(logger, "Failed to load settings.", (Exception)e);
                }
            }
        }
    }

    private void m_Save()
    {
        if (!m_IsLoaded)
        {
            return;
        }

        // The flag is cleared before saving, so repeated state changes save only once.
        m_IsLoaded = false;

        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            m_Widgets.GetAt(i).Matches(null);
        }

        FilePath path;
        if ((path = m_GuiSettingsPath) != null)
        {
            try
            {
                ArrayBuilder saver = new ArrayBuilder();
                m_AdaptToSurface.SaveState(saver);
                saver.Save(path);
            }
            catch (TinmanException e)
            {
                if (global::Logger.mpd(logger))
                {
                    global::Logger.LogWarning(logger, "Failed to save settings.", (Exception)e);
                }
            }
        }
    }

    private void m_SetActiveWidget(IDocumentNode widget)
    {
        // Reattaching the same widget does nothing, so it is not detached and reattached.
        if (m_AttachedWidget == widget)
        {
            return;
        }

        // Detach the previous widget from the input source.
        if (m_AttachedWidget != null)
        {
            m_AttachedWidget.Notify();
        }
        m_AttachedWidget = widget;

        // Attach the new widget to the input source.
        if (m_AttachedWidget != null)
        {
            m_AttachedWidget.Connect(Window);
        }
    }

    private bool m_UpdateInputFocus()
    {
        bool changed = false;

        // Without an input source there is no focus to update.
        if (Window == null)
        {
            return false;
        }

        // See if the current widget has released the input.
        if (m_ActiveWidget != null
            && !m_ActiveWidget.IsPending)
        {
            // Detach the input from the current widget.
            Window.IsDragging = false;
            Window.CursorType = m_ActiveWidget.Resources;
            m_ActiveWidget = null;

            changed = true;
        }

        // Try to find one to attach to.
        if (m_ActiveWidget == null)
        {
            ChangeKind grabMode = 0;

            for (int i = 0; i < m_Widgets.Length; ++i)
            {
                IDocumentNode widget = m_Widgets.GetAt(i);
                // The first widget in list order that contains the pivot wins.
                if (widget.Data.Contains(m_InputPivot))
                {
                    m_SetActiveWidget(widget);

                    // Transfer the interaction mode.
                    if (!m_AdaptToSurface.IsOpen)
                    {
                        grabMode = widget.Resources;
                    }

                    // A widget that is not pending is attached to the input source but does not
                    // become the active widget.
                    if (!widget.IsPending)
                    {
                        break;
                    }

                    Window.IsDragging = true;
                    m_ActiveWidget = widget;
                    // While a widget holds the input, all kinds of input are grabbed.
                    grabMode = ChangeKind.All;
                    changed = true;
                    break;
                }
            }

            Window.CursorType = grabMode;
        }

        return changed;
    }

    private void m_UpdateSenderBinding(bool bind)
    {
        // Only real transitions rebind, so repeated calls are harmless.
        if (bind == m_SenderBoundToSurface)
        {
            return;
        }

        m_SenderBoundToSurface = bind;

        for (int i = 0; i < m_Widgets.Length; ++i)
        {
            m_UpdateShellBinding(m_Widgets.GetAt(i), bind);
        }
    }

    private void m_UpdateShellBinding(IDocumentNode widget, bool bind)
    {
        if (bind)
        {
            widget.Bind(m_AdaptToSurface);
        }
        else
        {
            widget.Unbind();
        }
    }

    private bool m_IsLoaded;

    private readonly int m_Fps;
    private Size2 m_InputPivot;

    [Borrowed]
    private IIndexedList<IDocumentNode> m_Widgets;

    /// <summary>
    /// Renders the widgets to the surface.
    /// </summary>
    [Borrowed]
    private IPanel m_AdaptToSurface;
    [Borrowed]
    private RenderContext m_Surface;

    /// <summary>
    /// The widget that's handling input for the surface.
    /// </summary>
    private IDocumentNode m_ActiveWidget;

    /// <summary>
    /// The widget that's attached to the input source.
    /// </summary>
    private IDocumentNode m_AttachedWidget;

    /// <summary>
    /// True if the widgets are bound to the GUI panel.
    /// </summary>
    private bool m_SenderBoundToSurface;
}
