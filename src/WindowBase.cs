/*
 * Turns native window messages into ShaderOperand events on the Events notifier, keeping the key
 * and button state, cursor tracking and visibility those events depend on. Subclasses supply
 * bounds, cursor position, button style flags and cursor application, and feed input through
 * HandleMessage, SetKey, SetButton and HandleMouseMove. Post is the single path for posted events:
 * it records presses and adds a click when a release follows closely enough. Drag mode re-centers
 * the cursor after each move and reports relative deltas, and key repeat is driven by polling
 * Redo.
 */
using System;

[ApiId("5879B318-B92D-4553-AB25-D039DACF5221")]
internal abstract partial class WindowBase : DisposableBase, IDocumentModel, IDocumentSource, IReleasable, Disposable, IDisposableResource, IDisposable, IStringSink, IDispatchVisitor, IStoppable, IAcquirable<IDocumentModel>
{
    public Size2 ClientSize
    {
        get { return this.CurrentBounds.Size; }
    }

    public bool IsShown
    {
        get { return this.shown; }
    }

    public bool IsTracking
    {
        get { return this.tracking; }
    }

    /// <summary>
    /// True while stateStore is inside an update, as during Write's window recreation;
    /// HandleMessage ignores every message during that time.
    /// </summary>
    public bool IsUpdateLocked
    {
        get
        {
            StateStore store = this.stateStore;

            return store != null && store.IsLocked;
        }
    }

    public LayoutMetrics TimingSettings
    {
        get { return this.timing; }
        set { this.timing = value; }
    }

    /// <summary>
    /// The key and button arrays are indexed by KeyCode and SearchDirection values, with 98 and 3
    /// entries. keyMap starts empty, so SetKey drops native codes until it is filled.
    /// </summary>
    protected WindowBase() : base(false)
    {
        this.keyStates = new bool[98];
        this.keyMap = new ConfigHashMap<int, KeyCode>(ArrayUtil.IntComparer, ArrayUtil.IntHasher, 12);
        this.buttonStates = new bool[3];
        this.events = new TypedChangeNotifier<ShaderOperand>();
        this.stateStore = new StateStore();
        this.clickPosition = Size2.Zero;
        this.savedBounds = Rect.Empty;
        this.dragOrigin = Size2.Zero;
        this.currentPosition = Size2.Zero;
        this.cursorType = ChangeKind.Default;
        this.timing = LayoutMetrics.Defaults;
        this.repeatKey = KeyCode.None;
        this.dpi = 96;
    }

    public abstract bool Undo();


    public virtual bool IsTopLevel
    {
        get { return false; }
    }

    /// <summary>
    /// Entering drag mode requires Undo() to return true; otherwise the request is ignored. The
    /// window bounds and the cursor's client-relative position are saved for RestoreCursor before
    /// the cursor is centered, and leaving drag mode restores both.
    /// </summary>
    public bool IsDragging
    {
        get { return this.dragging; }
        set
        {
            if (this.dragging == value)
            {
                return;
            }

            if (value)
            {
                if (!this.Undo())
                {
                    return;
                }

                this.dragging = true;
                this.savedBounds = this.WindowBounds;
                this.dragOrigin = this.WindowPosition.Subtract(this.CurrentBounds.Location);
                this.CenterCursor();
            }
            else
            {
                this.dragging = false;
                this.RestoreCursor();
            }
        }
    }

    /// <summary>
    /// A new cursor is applied at once only while tracking; otherwise it takes effect when tracking
    /// next starts.
    /// </summary>
    public ChangeKind CursorType
    {
        get { return this.cursorType; }
        set
        {
            if (this.cursorType == value)
            {
                return;
            }

            this.cursorType = value;
            if (this.tracking)
            {
                this.UpdateCursor(this.cursorType);
            }
        }
    }

    public virtual nint ParentHandle
    {
        get { return IntPtr.Zero; }
    }

    public virtual Mode2 HitTest
    {
        get { return Mode2.None; }
    }

    public ITypedNotifier<ShaderOperand> Events
    {
        get { return this.events; }
    }

    public int Dpi
    {
        get { return this.dpi; }
    }

    [Hook]
    public virtual WindowShowState WindowState
    {
        get { return WindowShowState.Normal; }
    }

    [Hook]
    public virtual string Title
    {
        get { return null; }
        set { }
    }

    public IDocumentModel AsWindow()
    {
        return (IDocumentModel) this.TryAcquire();
    }

    /// <summary>
    /// Returns true once after an invalidation and clears it, skipping key repeat on that call.
    /// Otherwise a held key repeats each time the deadline passes, and the next deadline is 1000 /
    /// Spacing ms ahead, so a Spacing of 25 gives 40 ms. SetKey sets the first deadline.
    /// </summary>
    public virtual bool Redo()
    {
        if (this.invalidated)
        {
            this.invalidated = false;
            return true;
        }

        if (this.repeatKey != KeyCode.None)
        {
            int currentTime = PlatformInfo.ElapsedMilliseconds;
            if (currentTime >= this.repeatTime)
            {
                this.repeatTime = currentTime + MathUtil.Divide(1000, this.timing.Spacing);
                this.Post(ShaderOperand.CreateRegisterFinal(this.repeatKey, this.currentPosition, this.repeatFlags));
            }
        }

        return false;
    }

    /// <summary>
    /// Out-of-range values return false instead of throwing, which GetPressedFlags relies on.
    /// </summary>
    public bool MatchesRegister(KeyCode register)
    {
        int n = (int) register;
        if (n < 0 || n >= this.keyStates.Length)
        {
            return false;
        }

        return this.keyStates[n];
    }

    public bool MatchesSlot(SearchDirection slot)
    {
        int n = (int) slot;
        if (n < 0 || n >= this.buttonStates.Length)
        {
            return false;
        }

        return this.buttonStates[n];
    }

    /// <summary>
    /// Acts only after WriteLine has stored text, and only when the new text differs. After
    /// WriteLine("a"), Write("b") clears the pending text and recreates the native window, while
    /// Write("a") does nothing and keeps it pending. The finally block ends the update even if
    /// recreation throws.
    /// </summary>
    public void Write(string text)
    {
        if (this.pendingText == null || text == this.pendingText)
        {
            return;
        }

        this.pendingText = null;
        StateStore store;
        if ((store = this.stateStore) == null)
        {
            return;
        }

        store.BeginUpdate();
        try
        {
            this.RecreateNativeWindow();
        }
        finally
        {
            store.EndUpdate();
        }
    }

    public void WriteLine(string text)
    {
        this.pendingText = text;
    }

    /// <summary>
    /// Sends the close request straight to listeners, bypassing Post, and does nothing after
    /// release.
    /// </summary>
    public void Stop()
    {
        if (this.events == null)
        {
            return;
        }

        this.events.NotifyTyped(ShaderOperand.CloseRequest);
    }

    [Hook]
    public virtual void Resize(Size2 size)
    {
    }

    [Hook]
    public virtual void Save()
    {
    }

    /// <summary>
    /// Adds Dragging in drag mode, the flag InputQueue uses to queue operands that fall outside its
    /// bounds.
    /// </summary>
    private CodeFlags PressedFlags
    {
        get
        {
            CodeFlags flags = PressedStateExtensions.GetPressedFlags(this);
            if (this.dragging)
            {
                flags |= CodeFlags.Dragging;
            }

            return flags;
        }
    }

    /// <summary>
    /// Once events is null, later Post calls drop their operands.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (this.events != null)
        {
            this.events.Dispose();
            this.events = null;
        }

        this.keyStates = null;
        this.keyMap = null;
        this.buttonStates = null;
        this.stateStore = null;
        this.pendingText = null;
        base.ReleaseResources();
    }

    protected abstract Rect CurrentBounds { get; }

    protected abstract int StyleFlags { get; }

    protected abstract Rect WindowBounds { get; set; }

    protected abstract Size2 WindowPosition { get; set; }

    protected abstract bool SuppressLayout { set; }

    protected abstract void ApplyCursor(ChangeKind cursor);
    protected abstract void OnShown();
    private void ResetRepeat()
    {
        this.repeatKey = KeyCode.None;
        this.repeatTime = 0;
        this.repeatFlags = CodeFlags.None;
    }

    /// <summary>
    /// When EndTracking ends tracking, the button change itself is dropped. A pending show is
    /// applied before the duplicate check, and a press also makes the window shown before the press
    /// is posted with flags that already include this button.
    /// </summary>
    protected void SetButton(SearchDirection button, bool pressed)
    {
        if (this.EndTracking())
        {
            return;
        }

        int index = (int) button;
        if ((int) button < 0 || index >= this.buttonStates.Length)
        {
            return;
        }

        this.ApplyPendingShow();
        if (this.buttonStates[index] == pressed)
        {
            return;
        }

        this.buttonStates[index] = pressed;
        if (pressed)
        {
            this.SetShown(true);
            this.Post(ShaderOperand.CreateSlotAlt(button, this.currentPosition, this.PressedFlags));
        }
        else
        {
            this.Post(ShaderOperand.CreateSlotWide(button, this.currentPosition, this.PressedFlags));
        }
    }

    private void ApplyPendingShow()
    {
        if (this.pendingShow)
        {
            this.shown = true;
            this.pendingShow = false;
            this.CenterCursor();
        }
    }

    /// <summary>
    /// repositioning covers the bounds write and cursor move so the mouse moves they cause are not
    /// reported as user motion; firstDragMove makes the next drag move also be measured against the
    /// drag origin.
    /// </summary>
    private void CenterCursor()
    {
        Rect bounds = this.CurrentBounds;
        this.repositioning = true;
        this.SuppressLayout = false;
        this.WindowBounds = bounds;
        this.MoveCursorToCenter(bounds);
        this.repositioning = false;
        this.firstDragMove = true;
    }

    /// <summary>
    /// Puts the bounds and cursor back where drag mode started, skipping the cursor move when
    /// minimized, and resets currentPosition to the saved origin.
    /// </summary>
    private void RestoreCursor()
    {
        this.repositioning = true;
        this.WindowBounds = this.savedBounds;
        if (this.WindowState != WindowShowState.Minimized)
        {
            this.WindowPosition = this.dragOrigin.Add(this.CurrentBounds.Location);
        }

        this.SuppressLayout = true;
        this.currentPosition = this.dragOrigin;
        this.repositioning = false;
    }

    /// <summary>
    /// ChangeKind.None only sets SuppressLayout to false; any other kind sets it to true and passes
    /// the cursor to ApplyCursor.
    /// </summary>
    private void UpdateCursor(ChangeKind cursor)
    {
        if (cursor == ChangeKind.None)
        {
            this.SuppressLayout = false;
            return;
        }

        this.SuppressLayout = true;
        this.ApplyCursor(cursor);
    }

    /// <summary>
    /// With syncButtons, StyleFlags bits 1, 2 and 4 are read as left, right and middle, and
    /// SetButton posts a press or release only for buttons whose stored state differs.
    /// </summary>
    private void PostEnter(bool syncButtons)
    {
        this.Post(ShaderOperand.CreateWithFirst(this.currentPosition));
        if (!syncButtons)
        {
            return;
        }

        int buttons = this.StyleFlags;
        this.SetButton(SearchDirection.Left, (buttons & 1) != 0);
        this.SetButton(SearchDirection.Right, (buttons & 2) != 0);
        this.SetButton(SearchDirection.Middle, (buttons & 4) != 0);
    }

    /// <summary>
    /// currentPosition is read back from WindowPosition after the move, relative to the bounds'
    /// location.
    /// </summary>
    private void MoveCursorToCenter(Rect bounds)
    {
        Size2 center = bounds.Center;
        this.WindowPosition = center;
        this.currentPosition = this.WindowPosition.Subtract(bounds.Location);
    }

    /// <summary>
    /// Clears key repeat first, posts a release with current flags for each held key, and clears
    /// the pending click key last.
    /// </summary>
    private void ReleaseKeys()
    {
        this.ResetRepeat();
        if (this.keyStates != null)
        {
            for (int a = 0; a < this.keyStates.Length; a++)
            {
                if (this.keyStates[a])
                {
                    this.keyStates[a] = false;
                    this.Post(ShaderOperand.CreateRegisterWide((KeyCode) a, this.currentPosition, this.PressedFlags));
                }
            }
        }

        this.clickKey = KeyCode.None;
    }

    private void ReleaseButtons()
    {
        if (this.buttonStates != null)
        {
            for (int a = 0; a < this.buttonStates.Length; a++)
            {
                if (this.buttonStates[a])
                {
                    this.buttonStates[a] = false;
                    this.Post(ShaderOperand.CreateSlotWide((SearchDirection) a, this.currentPosition, this.PressedFlags));
                }
            }
        }

        this.clickButton = SearchDirection.None;
    }

    /// <summary>
    /// Returns true only for messages 16, 260, 261 and 518, and false for all others, including
    /// those it handled. Messages 515, 518 and 521 become a press immediately followed by a
    /// release. For 522 the wheel is the high word of wParam divided by 120, truncated: 240 gives
    /// 2, -120 gives -1 and 60 gives 0. For 736 the two 16-bit halves are averaged, so 120 and 144
    /// give 132.
    /// </summary>
    protected bool HandleMessage(int message, long wParam, long lParam)
    {
        if (this.IsUpdateLocked)
        {
            return false;
        }

        switch (message)
        {
            case 7:
            case 8: this.SetShown(message == 7); break;
            case 16: this.Post(ShaderOperand.CloseRequest); return true;
            case 20: this.invalidated = true; break;
            case 71: this.OnWindowPosChanging(); break;
            case 256:
            case 257: this.SetKey((int) wParam, message == 256); break;
            case 258: this.PostChar((char) (wParam & 0xffff)); break;
            case 260:
            case 261: this.SetKey((int) wParam, message == 260); return true;
            // Coordinates are the sign-extended low and high 16-bit words of lParam, so 0xFFFF
            // becomes -1.
            case 512: this.HandleMouseMove((int) (short) lParam, (int) (short) (lParam >> 16), 0); break;
            case 513:
            case 514: this.SetButton(SearchDirection.Left, message == 513); break;
            case 515: this.SetButton(SearchDirection.Left, true); this.SetButton(SearchDirection.Left, false); break;
            case 516:
            case 517: this.SetButton(SearchDirection.Right, message == 516); break;
            case 518: this.SetButton(SearchDirection.Right, true); this.SetButton(SearchDirection.Right, false); return true;
            case 519:
            case 520: this.SetButton(SearchDirection.Middle, message == 519); break;
            case 521: this.SetButton(SearchDirection.Middle, true); this.SetButton(SearchDirection.Middle, false); break;
            case 522: this.HandleMouseMove(this.currentPosition.X, this.currentPosition.Y, (short) (wParam >> 16) / 120); break;
            case 675:
                this.EndTracking();
                break;

            case 736:
                int dpiX = (int) (wParam & 0xffff);
                int dpiY = (int) (wParam >> 16 & 0xffff);
                this.dpi = (dpiX + dpiY) >> 1;
                break;
        }

        return false;
    }

    /// <summary>
    /// Ends tracking only when the window is shown, not repositioning or dragging, currently
    /// tracking, and the cursor is outside the client bounds. It then releases held buttons, resets
    /// the cursor and posts the second operand; a true result makes the caller drop the triggering
    /// event.
    /// </summary>
    protected bool EndTracking()
    {
        if (!this.shown || this.repositioning || this.dragging || !this.tracking ||
            this.CurrentBounds.Contains(this.WindowPosition))
        {
            return false;
        }

        this.tracking = false;
        this.ReleaseButtons();
        this.UpdateCursor(ChangeKind.Default);
        this.Post(ShaderOperand.CreateWithSecond(this.currentPosition));
        return true;
    }

    /// <summary>
    /// Tracking starts on the first move while shown with the cursor inside, using the queried
    /// cursor position rather than x and y. While repositioning, only a wheel is posted, with zero
    /// delta. In drag mode the cursor is re-centered, so currentPosition stays put and
    /// clickPosition accumulates the motion; otherwise x and y become the new position.
    /// </summary>
    protected void HandleMouseMove(int x, int y, int wheel)
    {
        if (this.EndTracking())
        {
            return;
        }

        Rect bounds = this.CurrentBounds;
        Size2 delta;
        if (this.shown && !this.tracking && !this.repositioning && !this.dragging)
        {
            Size2 cursor = this.WindowPosition;
            if (!bounds.Contains(cursor))
            {
                return;
            }

            this.currentPosition = cursor.Subtract(bounds.Location);
            this.tracking = true;
            this.shownPending = false;
            this.UpdateCursor(this.cursorType);
            this.OnShown();
            this.PostEnter(true);
        }

        this.ApplyPendingShow();
        if (this.shownPending)
        {
            this.shownPending = false;
            this.OnShown();
        }

        if (this.repositioning)
        {
            if (wheel != 0)
            {
                this.Post(ShaderOperand.CreateRange(this.currentPosition, Size2.Zero, wheel, PressedStateExtensions.GetPressedFlags(this)));
            }

            return;
        }

        if (!this.shown)
        {
            return;
        }

        if (x == this.currentPosition.X && y == this.currentPosition.Y && wheel == 0)
        {
            return;
        }

        if (this.dragging && this.shown)
        {
            delta = new Size2(x - this.currentPosition.X, y - this.currentPosition.Y);
            // Just after centering, the move is also measured from the drag origin and the smaller
            // delta is used. Centered at (320, 240) with origin (100, 100), a move to (102, 101)
            // yields (2, 1), not (-218, -139). The check stops once the centered delta is no
            // larger.
            if (this.firstDragMove)
            {
                Size2 originDelta = new Size2(x - this.dragOrigin.X, y - this.dragOrigin.Y);
                if (originDelta.LengthSquared < delta.LengthSquared)
                {
                    delta = originDelta;
                }
                else
                {
                    this.firstDragMove = false;
                }
            }

            this.repositioning = true;
            this.MoveCursorToCenter(bounds);
            this.repositioning = false;
            this.clickPosition = this.clickPosition.Add(delta);
        }
        else
        {
            delta = new Size2(x - this.currentPosition.X, y - this.currentPosition.Y);
            this.currentPosition = new Size2(x, y);
        }

        // Pressed flags are attached only while tracking.
        this.Post(ShaderOperand.CreateRange(this.currentPosition, delta, wheel, this.tracking ? this.PressedFlags : CodeFlags.None));
    }

    /// <summary>
    /// In drag mode the cursor is re-centered after every position change unless a show is pending;
    /// invalidated makes the next Redo return true.
    /// </summary>
    protected virtual void OnWindowPosChanging()
    {
        if (this.dragging && this.shown && !this.pendingShow)
        {
            this.CenterCursor();
        }

        this.invalidated = true;
    }

    /// <summary>
    /// Repeated states, and hiding while a show is pending, are ignored. In drag mode, showing is
    /// deferred to pendingShow and hiding restores the cursor. Otherwise hiding releases buttons
    /// and keys and ends tracking, while showing with the cursor inside starts tracking and sets
    /// shownPending so OnShown runs on the next move. Terminator or Separator is posted after shown
    /// changes, with the entry operand last.
    /// </summary>
    protected void SetShown(bool visible)
    {
        if (this.shown == visible || this.pendingShow && !visible)
        {
            return;
        }

        bool postEnter = false;
        if (this.dragging)
        {
            if (visible)
            {
                this.pendingShow = true;
                return;
            }

            this.RestoreCursor();
        }
        else
        {
            if (!visible)
            {
                this.ReleaseButtons();
                this.ReleaseKeys();
            }

            if (!visible && this.tracking)
            {
                this.tracking = false;
                this.UpdateCursor(ChangeKind.Default);
                this.Post(ShaderOperand.CreateWithSecond(this.currentPosition));
            }

            if (visible && !this.tracking)
            {
                Size2 cursor = this.WindowPosition;
                if (this.CurrentBounds.Contains(cursor))
                {
                    this.currentPosition = cursor.Subtract(this.CurrentBounds.Location);
                    this.tracking = true;
                    this.shownPending = true;
                    this.UpdateCursor(this.cursorType);
                    postEnter = true;
                }
            }
        }

        this.shown = visible;
        this.Post(visible ? ShaderOperand.Terminator : ShaderOperand.Separator);
        if (postEnter)
        {
            this.PostEnter(false);
        }
    }

    /// <summary>
    /// Native codes missing from keyMap, or mapping outside keyStates, are ignored, as is a press
    /// for a key already down, so repeat comes only from Redo. Flags are read after the state
    /// change, so a modifier includes its own flag. On a press, the first repeat is due MaxWidth ms
    /// later, using those flags.
    /// </summary>
    protected void SetKey(int nativeKey, bool down)
    {
        KeyCode key = ((IPairCollection<int, KeyCode>) this.keyMap).GetValueOrDefault(nativeKey, KeyCode.None);
        if (key == KeyCode.None)
        {
            return;
        }

        int index = (int) key;
        if (index < 0 || index >= this.keyStates.Length)
        {
            return;
        }

        if (this.keyStates[index] == down)
        {
            return;
        }

        this.keyStates[index] = down;
        CodeFlags flags = this.PressedFlags;
        if (down)
        {
            this.Post(ShaderOperand.CreateRegisterAlt(key, this.currentPosition, flags));
            this.repeatKey = key;
            this.repeatTime = PlatformInfo.ElapsedMilliseconds + this.timing.MaxWidth;
            this.repeatFlags = flags;
        }
        else
        {
            this.ResetRepeat();
            this.Post(ShaderOperand.CreateRegisterWide(key, this.currentPosition, flags));
        }
    }

    protected void PostChar(char character)
    {
        // Characters in the control category are not posted.
        if (CharCategories.Is(character, CharClassFlags.Control))
        {
            return;
        }

        this.Post(ShaderOperand.CreateSymbol(character, this.currentPosition, this.PressedFlags));
    }

    /// <summary>
    /// A Pressed-stage operand records the click candidate even when events is null. In drag mode
    /// its position is the drag origin, and the key's or button's own flag is removed from the
    /// click flags. A Released operand for the same key and button within ClickThreshold ms is
    /// followed by a click. Keys always qualify; buttons qualify only when moved at most Columns.
    /// For example, a press at (10, 10) released at (13, 14) moves 5.
    /// </summary>
    private void Post(ShaderOperand input)
    {
        if (input.Stage == ProcessingStage.Pressed)
        {
            this.clickKey = input.Register;
            this.clickButton = input.Slot;
            this.clickFlags = input.Flags;
            this.clickPosition = this.dragging ? this.dragOrigin : input.Position;
            this.clickTime = input.Time;
            this.clickFlags &= ~InputNames.KeyModifierFlag(input.Register);
            this.clickFlags &= ~InputNames.MouseButtonFlag(input.Slot);
        }

        if (this.events == null)
        {
            return;
        }

        this.events.NotifyTyped(input);
        if (input.Stage == ProcessingStage.Released && input.Register == this.clickKey && input.Slot == this.clickButton &&
            input.Time - this.clickTime <= this.timing.ClickThreshold)
        {
            if (this.clickKey != KeyCode.None)
            {
                this.events.NotifyTyped(ShaderOperand.CreateRegister(this.clickKey, this.clickPosition,
                    this.clickFlags));

                this.clickKey = KeyCode.None;
            }

            if (this.clickButton != SearchDirection.None)
            {
                // In drag mode clickPosition started at dragOrigin and gained each move's delta,
                // so this difference measures the accumulated drag motion.
                Size2 moved = this.dragging ? this.dragOrigin : input.Position;
                moved = moved.Subtract(this.clickPosition);
                if (moved.Length <= this.timing.Columns)
                {
                    this.events.NotifyTyped(ShaderOperand.CreateSlot(this.clickButton, this.clickPosition,
                        this.clickFlags));
                }

                this.clickButton = SearchDirection.None;
            }
        }
    }

    [Hook]
    protected virtual void RecreateNativeWindow()
    {
    }

    /// <summary>
    /// Set by message 20 and by OnWindowPosChanging; cleared when Redo returns true.
    /// </summary>
    protected bool invalidated;

    /// <summary>
    /// Cursor position relative to the client bounds' location; it is stamped on posted operands.
    /// </summary>
    protected Size2 currentPosition;

    protected int dpi;

    private SearchDirection clickButton;
    private Size2 clickPosition;
    private KeyCode clickKey;
    private CodeFlags clickFlags;
    private int clickTime;

    private bool shown;
    private LayoutMetrics timing;
    private IDictionaryBase<int, KeyCode> keyMap;
    private bool[] keyStates;

    /// <summary>
    /// KeyCode.None means no repeat; SetKey sets it on a press, and ResetRepeat clears it on
    /// release and on hide.
    /// </summary>
    private KeyCode repeatKey;
    private CodeFlags repeatFlags;
    private long repeatTime;

    private bool[] buttonStates;
    private Rect savedBounds;
    private bool dragging;
    /// <summary>
    /// A show requested during drag mode, applied by ApplyPendingShow on the next button or mouse
    /// move.
    /// </summary>
    private bool pendingShow;
    /// <summary>
    /// True while this class moves the cursor or bounds itself, so the resulting mouse moves are
    /// not treated as user motion.
    /// </summary>
    private bool repositioning;
    /// <summary>
    /// Cursor position relative to the client origin when drag mode began.
    /// </summary>
    private Size2 dragOrigin;
    private ChangeKind cursorType;
    /// <summary>
    /// Set when the entry operand is posted; cleared when the second operand is posted on exit or
    /// hide.
    /// </summary>
    private bool tracking;
    /// <summary>
    /// Set after each centering; cleared by the first drag move whose centered delta is no larger
    /// than its delta from the origin.
    /// </summary>
    private bool firstDragMove;
    /// <summary>
    /// Set when showing starts tracking, so OnShown runs on the next mouse move.
    /// </summary>
    private bool shownPending;
    [Borrowed] private TypedChangeNotifier<ShaderOperand> events;
    private StateStore stateStore;
    private string pendingText;
}
