/*
 * Base for on-screen GUI components: it holds style values, bounds, scroll offset, visibility and
 * hover state, and turns pointer, key and focus input into scrolling, opening and redraw requests.
 * Style fields are loaded lazily from DefaultState on first access through EnsureStyle, and each
 * setter that changes a value calls RaiseChanged, which dirties the cached z-order, size and
 * position, tells the parent to re-lay out and requests a redraw. Fonts and the palette are built
 * by BuildRenderTargets only while a render context is attached and layout is dirty, reached
 * through EnsureLayout from the cached getters and Mark. Each frame, Contains reports whether a
 * redraw is needed and Mark draws the component shifted by its scroll offset.
 */
using System;

abstract partial class GuiComponent : DisposableBase, IDispatcher, IHitTest, IRenderEvents, IMarker, ICounterSet, ILifecycle, INamedItem2, IPropertyBag {
	protected Palette renderState;
	protected RenderContext renderContext;
	protected Margin baseSize;
	[Borrowed]
	protected FontHandle primaryBuffer;
	[Borrowed]
	protected FontHandle secondaryBuffer;
	private KeyBinding inputFilter;
	private float highlightTime;
	private Int32 zOrder;
	internal bool zOrderDirty;
	private Margin resolvedSize;
	internal bool cachedSizeDirty;
	private Size2 position;
	internal bool positionDirty;
	private Rect bounds;
	private Edge anchor;
	private bool redrawPending;
	private bool capturable;
	private bool hovered;
	private TextFlags dockFlags;
	private bool styleResolved;
	private BindMode foreground;
	private Rect margin;
	private BindMode border;
	private Size2 size;
	private Margin padding;
	private BindMode outline;
	private Size2 maxSize;
	[Borrowed]
	private TypedChangeNotifier<GuiComponent> children;
	private ArrayList<LayoutCallback> layoutCallbacks;
	internal Panel parent;
	private Size2 scroll;
	private Size2 contentSize;
	private bool initialized;
	private ResultKind visibility;
	private string text;
	private StyleStore cursor;
	private bool layoutDirty;
	public abstract StyleSelector Theme { get; }
	public KeyBinding InputFilter {
		get {
			return inputFilter;
		}
		set {
			inputFilter = value;
		}
	}
	public Int32 ZOrder {
		get {
			// The flag is cleared before computing, and position and layout are brought up to date
			// first so the computation runs against built fonts and style state.
			if (zOrderDirty) {
				zOrderDirty = false;
				EnsureCachedPosition();
				zOrder = ComputeZOrder();
			}
			return zOrder;
		}
	}
	public Margin ResolvedSize {
		get {
			// Recomputed only after RaiseChanged has set cachedSizeDirty; the base ComputeSize
			// just returns the padding.
			if (cachedSizeDirty) {
				cachedSizeDirty = false;
				EnsureCachedPosition();
				resolvedSize = ComputeSize();
			}
			return resolvedSize;
		}
	}
	public Size2 Position {
		get {
			EnsureCachedPosition();
			return position;
		}
	}
	public Rect Bounds =>
		bounds;
	public bool IsCapturable {
		get {
			return capturable;
		}
		set {
			capturable = value;
		}
	}
	public RenderContext RenderContext =>
		renderContext;
	public Int32 Height =>
		bounds.Height;
	[Hook]
	public virtual string Tooltip =>
		null;
	public virtual bool IsTopmost {
		get {
			// True only when the parent's focusedChild is this very instance.
			return parent != null && (Object)parent.focusedChild == (Object)this;
		}
	}
	public virtual bool IsAnimating {
		get {
			// Also true while the highlight started by Register is still counting down in
			// Contains.
			return hovered || highlightTime > 0f;
		}
	}
	public bool IsEffectivelyHovered {
		get {
			return hovered && IsVisible;
		}
	}
	public bool IsVisible {
		get {
			// Walks the whole parent chain, so collapsing any ancestor hides this component too.
			return visibility != ResultKind.Collapsed && (parent == null || ((GuiComponent)parent).IsVisible);
		}
	}
	public TextFlags DockFlags {
		get {
			// Every style getter and setter calls EnsureStyle first so defaults are loaded before
			// reading or comparing; a setter given the current value raises nothing.
			EnsureStyle();
			return dockFlags;
		}
		set {
			EnsureStyle();
			if (dockFlags == value)
				return;
			dockFlags = value;
			// Alignment changes are raised as Style; margin, border and outline raise Arrange,
			// while size, padding and max size raise Layout.
			RaiseChanged(CaseKind.Style);
		}
	}
	public virtual Constraint DefaultState {
		get {
			return Constraint.Default;
		}
	}
	public virtual BindMode Foreground {
		get {
			EnsureStyle();
			return foreground;
		}
		set {
			EnsureStyle();
			if (foreground == value)
				return;
			foreground = value;
			RaiseChanged(CaseKind.Style);
		}
	}
	public Rect Margin {
		get {
			EnsureStyle();
			return margin;
		}
		set {
			EnsureStyle();
			if (margin.Equals(value))
				return;
			margin = value;
			RaiseChanged(CaseKind.Arrange);
		}
	}
	public BindMode Border {
		get {
			EnsureStyle();
			return border;
		}
		set {
			EnsureStyle();
			if (border == value)
				return;
			border = value;
			RaiseChanged(CaseKind.Arrange);
		}
	}
	public virtual Constraint Style {
		get {
			EnsureStyle();
			// Foreground goes in as the constraint's width and Border as its height, matching how
			// the setter reads them back.
			Constraint constraint = Constraint.Create(margin);
			constraint = constraint.WithAlignment(dockFlags);
			constraint = constraint.WithWidth(foreground);
			constraint = constraint.WithHeight(border);
			constraint = constraint.WithOverflow(outline);
			constraint = constraint.WithPadding(padding);
			constraint = constraint.WithOffset(maxSize);
			return constraint.WithGap(size);
		}
		set {
			// Each assignment goes through its own property setter, so every changed field raises
			// its own change and unchanged fields raise nothing.
			DockFlags = value.Alignment;
			Foreground = value.Width;
			Margin = value.Margin;
			Border = value.Height;
			Outline = value.Overflow;
			Padding = value.Padding;
			MaxSize = value.Offset;
			Size = value.Gap;
		}
	}
	public Size2 Size {
		get {
			EnsureStyle();
			return size;
		}
		set {
			EnsureStyle();
			// The value is passed through Max with Size2.Zero before both the comparison and the
			// store, so reassigning an already clamped size raises nothing.
			Size2 clamped = value.Max(Size2.Zero);
			if (size.Equals(clamped))
				return;
			size = clamped;
			RaiseChanged(CaseKind.Layout);
		}
	}
	public Margin Padding {
		get {
			EnsureStyle();
			return padding;
		}
		set {
			EnsureStyle();
			if (padding.Equals(value))
				return;
			padding = value;
			RaiseChanged(CaseKind.Layout);
		}
	}
	public BindMode Outline {
		get {
			EnsureStyle();
			return outline;
		}
		set {
			EnsureStyle();
			if (outline == value)
				return;
			outline = value;
			RaiseChanged(CaseKind.Arrange);
		}
	}
	public Size2 MaxSize {
		get {
			EnsureStyle();
			return maxSize;
		}
		set {
			EnsureStyle();
			Size2 clamped = value.Max(Size2.Zero);
			if (maxSize.Equals(clamped))
				return;
			maxSize = clamped;
			RaiseChanged(CaseKind.Layout);
		}
	}
	public ITypedNotifier<GuiComponent> Children =>
		children;
	public Panel Parent =>
		parent;
	public BorderFlags BoundsMatchFlags {
		get {
			BorderFlags flags = BorderFlags.None;
			if (parent == null)
				return flags;
			// Each edge that equals the matching edge of the parent's Bounds2 sets one flag; with
			// no parent the result is None.
			Rect parentBounds = parent.Bounds2;
			if (bounds.LeftEdge.Equals(parentBounds.LeftEdge))
				flags |= BorderFlags.Left;
			if (bounds.RightEdge.Equals(parentBounds.RightEdge))
				flags |= BorderFlags.Right;
			if (bounds.TopEdge.Equals(parentBounds.TopEdge))
				flags |= BorderFlags.Top;
			if (bounds.BottomEdge.Equals(parentBounds.BottomEdge))
				flags |= BorderFlags.Bottom;
			return flags;
		}
	}
	public TextFlags PositionMatchFlags {
		get {
			TextFlags flags = TextFlags.None;
			if (parent == null)
				return flags;
			Rect parentBounds = parent.Bounds2;
			// Same test as BoundsMatchFlags, but on edge coordinates and reported as TextFlags.
			if (bounds.Left == parentBounds.Left)
				flags |= TextFlags.Left;
			if (bounds.Top == parentBounds.Top)
				flags |= TextFlags.Top;
			if (bounds.Right == parentBounds.Right)
				flags |= TextFlags.Right;
			if (bounds.Bottom == parentBounds.Bottom)
				flags |= TextFlags.Bottom;
			return flags;
		}
	}
	public Int32 ContentHeight =>
		contentSize.Y;
	public virtual Int32 MinimumWidth =>
		50;
	public Int32 ContentWidth =>
		contentSize.X;
	public Int32 ScrollX {
		get {
			return scroll.X;
		}
		set {
			// Clamped between 0 and how far the content extends past the view; with contentSize.X
			// = 500 and a width of 200, assigning 350 stores 300. Only an actual change requests a
			// redraw.
			Size2 clamped = new Size2(MathUtil.Clamp(value, 0, contentSize.X - bounds.Width), scroll.Y);
			if (scroll.Equals(clamped))
				return;
			scroll = clamped;
			MarkDirty();
		}
	}
	public Int32 ScrollY {
		get {
			return scroll.Y;
		}
		set {
			// Same clamp on the vertical axis, using content height minus view height.
			Size2 clamped = new Size2(scroll.X, MathUtil.Clamp(value, 0, contentSize.Y - bounds.Height));
			if (scroll.Equals(clamped))
				return;
			scroll = clamped;
			MarkDirty();
		}
	}
	public virtual ResultKind Visibility {
		get {
			return visibility;
		}
		set {
			if (visibility == value)
				return;
			// Only a move into or out of Collapsed changes arrangement, so only that raises
			// Arrange; other switches just redraw.
			if (visibility == ResultKind.Collapsed || value == ResultKind.Collapsed)
				RaiseChanged(CaseKind.Arrange);
			visibility = value;
			// A collapsed component drops its bounds and hover state; the MarkDirty call that
			// follows then does nothing, because MarkDirty ignores collapsed components.
			if (visibility == ResultKind.Collapsed) {
				bounds = Rect.Empty;
				ResetHover();
			}
			MarkDirty();
		}
	}
	public StyleSelector ResolvedStyle =>
		Theme.WithVariant(Text);
	public string Text {
		get {
			return text;
		}
		set {
			if (StringUtil.Equals(text, value))
				return;
			text = value;
			// Marks layout dirty, so fonts and style values are rebuilt on the next EnsureLayout
			// and a Layout change is raised.
			MarkLayoutDirty();
		}
	}
	public StyleStore Cursor {
		get {
			return cursor;
		}
		set {
			if ((Object)cursor == (Object)value)
				return;
			cursor = value;
			MarkLayoutDirty();
		}
	}
	public Int32 Width =>
		bounds.Width;
	public bool Dispatch(ShaderOperand input) {
		// hover starts from the current state, is updated by enter and leave stages, and is
		// compared with hovered at the end so that a change requests one redraw.
		bool hover = hovered;
		bool handled = false;
		if (visibility != ResultKind.Disabled) {
			switch (input.Stage) {
			case ProcessingStage.PointerEnter:
				hover = true;
				break;
			case ProcessingStage.PointerLeave:
				hover = false;
				break;
			}
			// Register operands go to TryHandleInput and then to TryHandleEvent with its
			// InputFilter match; slot operands are ignored while collapsed.
			if (input.IsRegisterOperand) {
				handled = TryHandleInput(input);
				if (!handled)
					handled = TryHandleEvent(input);
			} else if (input.IsSlotOperand && visibility != ResultKind.Collapsed) {
				handled = HandleFocusInput(input);
				// A backward pressed slot event that nothing handled opens the component, unless
				// it is already the parent's focused child.
				if (!handled && !IsTopmost && input.IsSlot(SearchDirection.Backward, CodeFlags.Pressed)) {
					Open();
					handled = true;
				}
			}
		} else
			hover = false;
		if (hovered != hover) {
			hovered = hover;
			MarkDirty();
		}
		return handled;
	}
	public void Open() {
		// Only a capturable component with a parent can open; it becomes the parent's active child
		// and is made visible.
		if (!capturable || parent == null)
			return;
		parent.SetActiveChild(this);
		Visibility = ResultKind.Visible;
		MarkDirty();
	}
	public void Close() {
		Panel ancestor = parent;
		// Climbs from the parent while that ancestor's focused child is this component and the
		// ancestor is not capturable; the first ancestor that ends the loop is notified, and if
		// none does, this component notifies itself.
		for (; ancestor != null && ((Object)ancestor.focusedChild == (Object)this && !ancestor.capturable); ancestor = ancestor.parent) { }
		if (ancestor != null) {
			ancestor.OnChildInvalidated();
			return;
		}
		OnChildInvalidated();
	}
	public virtual GuiComponent FindTopmost() {
		if (IsTopmost)
			return this;
		return null;
	}
	public void Begin(RenderContext context) {
		OnRenderContextChanged(context);
	}
	public virtual void DetachRenderContext() {
		// Disposes both font handles and drops the context; BuildRenderTargets creates new ones
		// after a context is attached again.
		if (primaryBuffer != null) {
			primaryBuffer.Dispose();
			primaryBuffer = null;
		}
		if (secondaryBuffer != null) {
			secondaryBuffer.Dispose();
			secondaryBuffer = null;
		}
		renderContext = null;
	}
	public virtual void TrySetSize(Size2 size) {
		MarkLayoutDirty();
	}
	[Hook]
	public virtual void Reserve(Int32 count) {
	}
	public virtual GuiComponent HitTestInteractive() {
		if (IsEffectivelyHovered)
			return this;
		return null;
	}
	[HotPath]
	public string Localize(string text) {
		// Null or empty text comes back unchanged, and a missing or empty translation also falls
		// back to the original text.
		if (StringUtil.IsNullOrEmpty(text))
			return text;
		string translated = StyleProperties.LocalizedText.Get(this, (string)null, new StyleSelector(text));
		if (translated == null || translated.Length <= 0)
			return text;
		return translated;
	}
	public void SetLocalized(string text, string translation) {
		StyleSelector selector = new StyleSelector(text);
		// A null translation removes the stored entry instead of storing null.
		if (translation == null) {
			StyleProperties.LocalizedText.Reset(this, selector);
			return;
		}
		StyleProperties.LocalizedText.Set(this, translation, selector);
	}
	public void Mark(RenderContext context) {
		ResultKind state = Visibility;
		// Collapsed components draw nothing; a disabled one still draws and gets an overlay at the
		// end.
		if (state == ResultKind.Collapsed)
			return;
		EnsureLayout();
		Int32 x = scroll.X;
		Int32 y = scroll.Y;
		// Drawing happens in content coordinates: the context is shifted by the negative scroll
		// offset here and shifted back after the debug overlays.
		context.Translate(-x, -y);
		Draw(context);
		if (layoutCallbacks != null) {
			// Each registered layout callback receives the full content rectangle starting at the
			// origin.
			Rect content = Rect.Create(0, 0, ContentWidth, ContentHeight);
			for (Int32 i = 0; i < layoutCallbacks.Count; ++i)
				layoutCallbacks.Get(i)(context, this, content);
		}
		// Debug outline around the content area; the line colour constants are swapped when
		// Position matches the component's size, then masked before drawing.
		if (StyleProperties.DebugShowBounds.Get(this)) {
			Int64 horizontal = -281474976645121L;
			Int64 vertical = -281474976645121L;
			if (Position.X == Width)
				horizontal = -4294967296L;
			if (Position.Y == Height)
				vertical = -4294967296L;
			horizontal &= -9187061764859101185L;
			vertical &= -9187061764859101185L;
			Int32 w = ContentWidth;
			Int32 h = ContentHeight;
			context.DrawHorizontalLine(0, 0, w, horizontal);
			context.DrawHorizontalLine(0, h - 1, w, horizontal);
			context.DrawVerticalLine(0, 1, h - 1, vertical);
			context.DrawVerticalLine(w - 1, 1, h - 1, vertical);
		}
		if ((DockFlags & TextFlags.Baseline) != 0 && StyleProperties.DebugShowBaselines.Get(this))
			context.FillRect(0, ZOrder - 1, Width, 1, 4629700416936935423L, 0L);
		if (IsCapturable && StyleProperties.DebugShowCapture.Get(this))
			context.FillRect(0, 0, ContentWidth, ContentHeight, 0L, 4629700416936935423L);
		context.Translate(x, y);
		// Drawn after the translation is undone, so the overlay covers the visible area rather
		// than the scrolled content.
		if (state == ResultKind.Disabled)
			context.FillRect(0, 0, Width, Height, 0L, renderState.Border & -9187061764859101185L);
	}
	public virtual bool Contains(float elapsed) {
		// OnInitialize runs only once, on the first call.
		if (!initialized) {
			initialized = true;
			OnInitialize();
		}
		bool changed = false;
		// A pending redraw request is consumed here, so it is reported once.
		if (redrawPending) {
			redrawPending = false;
			changed = true;
		}
		if (highlightTime > 0f) {
			// Counts the highlight down by the elapsed time; for example, 0.25 becomes 0.15
			// after elapsed = 0.1. The component reports a redraw while it is fading.
			highlightTime = MathUtil.Clamp(highlightTime - elapsed, 0f);
			changed = true;
		}
		return changed;
	}
	protected bool HasRenderTarget =>
		renderContext != null;
	/// <summary>
	/// The caches start dirty so the first reads of ZOrder, ResolvedSize and Position compute them,
	/// and layoutDirty starts set so the first EnsureLayout with a render context builds fonts.
	/// </summary>
	protected GuiComponent() : base(false) {
		margin = Rect.Empty;
		padding = global::Margin.Zero;
		maxSize = Size2.Zero;
		size = Size2.Zero;
		bounds = Rect.Empty;
		scroll = Size2.Zero;
		contentSize = Size2.Zero;
		inputFilter = KeyBinding.Empty;
		layoutDirty = true;
		anchor = Edge.Empty;
		baseSize = global::Margin.Zero;
		zOrder = 0;
		zOrderDirty = true;
		resolvedSize = global::Margin.Zero;
		cachedSizeDirty = true;
		position = Size2.Zero;
		positionDirty = true;
		children = new TypedChangeNotifier<GuiComponent>();
	}
	protected virtual void RegisterForUpdate() {
		Register(true);
	}
	protected void Register(bool highlight = true) {
		// Notifies listeners through the children notifier and, by default, starts a 0.25
		// highlight that Contains counts down.
		children.NotifyTyped(this);
		if (highlight)
			highlightTime = 0.25f;
	}
	protected Int64 SelectBorderColor(bool alternate) {
		Int64 color;
		// The focused child wins first, then hover or highlight, then the alternate or normal
		// background.
		if (IsTopmost)
			color = renderState.ActiveBackground;
		else if (IsAnimating)
			color = renderState.HoverBackground;
		else
			color = alternate ? renderState.AlternateBackground : renderState.Background;
		return color;
	}
	protected virtual Int32 ComputeZOrder() {
		return StyleProperties.ZOrder.Get(this);
	}
	protected virtual Margin ComputeSize() {
		return padding;
	}
	protected virtual Size2 ComputePosition() {
		// The result is maxSize raised to at least the MinimumSize style value, plus
		// baseSize.Vertical and baseSize.Horizontal.
		return maxSize.Max(StyleProperties.MinimumSize.Get(this)).Add(baseSize.Vertical, baseSize.Horizontal);
	}
	[Hook]
	protected virtual bool TryHandleInput(ShaderOperand input) {
		return false;
	}
	/// <summary>
	/// Arrow keys scroll by the primary font's line height and page keys by the view height, so
	/// primaryBuffer must already be built. Home resets X first and resets Y only when X is already
	/// 0; End scrolls Y to the bottom first and X after that. Int32.MaxValue relies on the scroll
	/// setters to clamp it to the content size.
	/// </summary>
	protected bool HandleArrowKeys(ShaderOperand input, CodeFlags flags = CodeFlags.Pressed) {
		if (input.IsRegisterOrOther(KeyCode.Right, flags)) {
			ScrollX += primaryBuffer.LineHeight;
			return true;
		}
		if (input.IsRegisterOrOther(KeyCode.Left, flags)) {
			ScrollX -= primaryBuffer.LineHeight;
			return true;
		}
		if (input.IsRegister(KeyCode.PageDown, flags)) {
			ScrollY += Height;
			return true;
		}
		if (input.IsRegister(KeyCode.PageUp, flags)) {
			ScrollY -= Height;
			return true;
		}
		if (input.IsRegisterOrOther(KeyCode.Down, flags)) {
			ScrollY += primaryBuffer.LineHeight;
			return true;
		}
		if (input.IsRegisterOrOther(KeyCode.Up, flags)) {
			ScrollY -= primaryBuffer.LineHeight;
			return true;
		}
		if (input.IsRegister(KeyCode.Home, flags)) {
			if (ScrollX != 0)
				ScrollX = 0;
			else
				ScrollY = 0;
			return true;
		}
		if (input.IsRegister(KeyCode.End, flags)) {
			if (ScrollY < ContentHeight - Height)
				ScrollY = Int32.MaxValue;
			else
				ScrollX = Int32.MaxValue;
			return true;
		}
		return false;
	}
	protected virtual bool HandleFocusInput(ShaderOperand input) {
		// Opens a capturable component on a forward slot event but still reports the event as
		// unhandled, so Dispatch goes on to its backward check.
		if (capturable && input.IsSlotKind(SearchDirection.Forward))
			Open();
		return false;
	}
	protected void MarkDirty() {
		// Collapsed components never queue a redraw.
		if (visibility == ResultKind.Collapsed)
			return;
		redrawPending = true;
	}
	protected override void ReleaseResources() {
		// Detaches from the parent first, then disposes owned resources and clears references
		// before the base release.
		if (parent != null)
			parent.RemoveChild(this);
		if (children != null) {
			children.Dispose();
			children = null;
		}
		if (primaryBuffer != null) {
			primaryBuffer.Dispose();
			primaryBuffer = null;
		}
		if (secondaryBuffer != null) {
			secondaryBuffer.Dispose();
			secondaryBuffer = null;
		}
		parent = null;
		renderState = null;
		renderContext = null;
		text = null;
		cursor = null;
		layoutCallbacks = null;
		base.ReleaseResources();
	}
	[Hook]
	protected virtual void Draw(RenderContext context) {
	}
	protected virtual void BuildRenderTargets() {
		// Old font handles are disposed before they are replaced; renderContext must be set, which
		// EnsureLayout checks before calling.
		if (primaryBuffer != null) {
			primaryBuffer.Dispose();
			primaryBuffer = null;
		}
		primaryBuffer = ResourceCacheExtensions.GetOrFallback(renderContext.Resources, StyleProperties.PrimaryFont.Get(this));
		if (secondaryBuffer != null) {
			secondaryBuffer.Dispose();
			secondaryBuffer = null;
		}
		secondaryBuffer = ResourceCacheExtensions.GetOrFallback(renderContext.Resources, StyleProperties.SecondaryFont.Get(this));
		renderState = Palette.ForWidget(this);
		Int32 inset = StyleProperties.Padding.Get(this);
		// A negative padding style value means the primary font's line height is used as the
		// inset.
		if (inset < 0)
			inset = TextMeasure.MeasureLineHeight(primaryBuffer);
		baseSize = new Margin(inset);
	}
	protected void DrawFrame(bool alternate, Int32 radius = 4) {
		renderContext.DrawFrame(ScrollX, ScrollY, Width, Height, radius, SelectBorderColor(alternate), renderState.Border, BorderFlags.All);
	}
	protected void DrawTextSecondary(string text, Int32 x, Int32 y, TextFlags align) {
		Palette.DrawText(renderContext, secondaryBuffer, text, x, y, IsTopmost ? renderState.ActiveForeground : renderState.Foreground, renderState.Background, align);
	}
	protected void DrawTextPrimary(string text, Int32 x, Int32 y, TextFlags align) {
		Palette.DrawText(renderContext, primaryBuffer, text, x, y, renderState.PrimaryText, renderState.Background, align);
	}
	/// <summary>
	/// Any kind other than None dirties all three lazy caches, forwards the kind to the parent's
	/// layout and requests a redraw.
	/// </summary>
	protected void RaiseChanged(CaseKind kind = CaseKind.Layout) {
		if (kind == CaseKind.None)
			return;
		zOrderDirty = true;
		cachedSizeDirty = true;
		positionDirty = true;
		if (parent != null)
			parent.InvalidateLayout(kind);
		MarkDirty();
	}
	[Hook]
	protected virtual void OnBoundsChanged() {
	}
	[Hook]
	protected internal virtual void OnAttached() {
	}
	protected internal virtual void OnRenderContextChanged(RenderContext context) {
		// A new context marks layout dirty so fonts and palette are rebuilt for it on the next
		// EnsureLayout.
		renderContext = context;
		MarkLayoutDirty();
	}
	protected internal virtual void ResetHover() {
		hovered = false;
	}
	protected virtual bool SetLayout(Rect newBounds, Size2 newContentSize) {
		// When both bounds and content size are unchanged it returns false with no side effects.
		if (newBounds.Equals(bounds) && contentSize.Equals(newContentSize))
			return false;
		bounds = newBounds;
		contentSize = newContentSize;
		// Reassigning the scroll values clamps them again against the new bounds and content size.
		ScrollX = scroll.X;
		ScrollY = scroll.Y;
		OnBoundsChanged();
		return true;
	}
	[Hook]
	protected virtual void OnInitialize() {
	}
	[Hook]
	internal virtual GuiComponent FocusedChild =>
		null;
	internal void EnsureCachedPosition() {
		if (positionDirty) {
			positionDirty = false;
			// Position depends on baseSize, which BuildRenderTargets sets, so layout is ensured
			// first.
			EnsureLayout();
			position = ComputePosition();
		}
	}
	internal virtual bool TryHandleEvent(ShaderOperand input) {
		// Input that matches the InputFilter key binding registers an update with highlight and is
		// consumed.
		if (inputFilter.Matches(input)) {
			RegisterForUpdate();
			return true;
		}
		return false;
	}
	[Hook]
	internal virtual void OnChildInvalidated() {
	}
	internal void EnsureStyle() {
		if (styleResolved)
			return;
		// The flag is set before assigning Style because the Style setter goes through property
		// setters that call EnsureStyle again; with the flag already set, those calls return at
		// once.
		styleResolved = true;
		Style = DefaultState;
	}
	internal void SetAnchor(Int32 a, Int32 b, Int32 c) {
		anchor = new Edge(a, b, c);
	}
	internal void SetBoundsAndPosition(Int32 a, Int32 b, Int32 c) {
		// Reads the anchor last stored by SetAnchor, or Edge.Empty from the constructor, and
		// combines it with the arguments.
		SetLayout(Rect.Create(anchor.X, a, anchor.Y, b), new Size2(anchor.Length, c));
	}
	internal void EnsureLayout() {
		// Without a render context the dirty flag stays set, so building waits until a context is
		// attached.
		if (!layoutDirty || !HasRenderTarget)
			return;
		layoutDirty = false;
		BuildRenderTargets();
	}
	internal virtual void MarkLayoutDirty() {
		// Only the change from clean to dirty raises a Layout change, so repeated calls raise it
		// once.
		if (layoutDirty)
			return;
		layoutDirty = true;
		RaiseChanged(CaseKind.Layout);
	}
	public static readonly LogChannel ComponentKey = LogFactory.GetChannel("Tinman.Engine.GUI.Component");
}
