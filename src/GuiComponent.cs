using System;

/// <summary>
/// Style fields are filled lazily from DefaultState on first access. Z order, resolved size and
/// position are cached behind dirty flags that are cleared on read.
/// </summary>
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
			if (zOrderDirty) {
				// The flag is cleared before recomputing, so a reentrant read during ComputeZOrder
				// returns the stale value instead of recursing. The same applies to ResolvedSize
				// and EnsureCachedPosition.
				zOrderDirty = false;
				EnsureCachedPosition();
				zOrder = ComputeZOrder();
			}
			return zOrder;
		}
	}
	public Margin ResolvedSize {
		get {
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
			// Topmost means the parent's focused child is this component.
			return parent != null && (Object)parent.focusedChild == (Object)this;
		}
	}
	public virtual bool IsAnimating {
		get {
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
			// A collapsed ancestor hides every descendant.
			return visibility != ResultKind.Collapsed && (parent == null || ((GuiComponent)parent).IsVisible);
		}
	}
	public TextFlags DockFlags {
		get {
			EnsureStyle();
			return dockFlags;
		}
		set {
			// EnsureStyle runs before assigning. Otherwise a later first access would apply
			// DefaultState over the value set here.
			EnsureStyle();
			if (dockFlags == value)
				return;
			dockFlags = value;
			// Alignment and Foreground raise Style; Margin, Border and Outline raise Arrange;
			// Size, Padding and MaxSize raise Layout.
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
			Constraint a = Constraint.Create(margin);
			a = a.WithAlignment(dockFlags);
			a = a.WithWidth(foreground);
			a = a.WithHeight(border);
			a = a.WithOverflow(outline);
			a = a.WithPadding(padding);
			a = a.WithOffset(maxSize);
			return a.WithGap(size);
		}
		// Getter and setter pair fields the same way: foreground as Width, border as Height,
		// maxSize as Offset, size as Gap. Each setter raises a change only when its value differs.
		set {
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
			// Negative components become zero; for example, (-5, 10) is stored as (0, 10).
			Size2 a = value.Max(Size2.Zero);
			if (size.Equals(a))
				return;
			size = a;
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
			Size2 a = value.Max(Size2.Zero);
			if (maxSize.Equals(a))
				return;
			maxSize = a;
			RaiseChanged(CaseKind.Layout);
		}
	}
	public ITypedNotifier<GuiComponent> Children =>
		children;
	public Panel Parent =>
		parent;
	public BorderFlags BoundsMatchFlags {
		get {
			BorderFlags a = BorderFlags.None;
			if (parent == null)
				return a;
			// Flags the edges that coincide with the parent's Bounds2. Returns None when there is
			// no parent.
			Rect b = parent.Bounds2;
			if (bounds.LeftEdge.Equals(b.LeftEdge))
				a |= BorderFlags.Left;
			if (bounds.RightEdge.Equals(b.RightEdge))
				a |= BorderFlags.Right;
			if (bounds.TopEdge.Equals(b.TopEdge))
				a |= BorderFlags.Top;
			if (bounds.BottomEdge.Equals(b.BottomEdge))
				a |= BorderFlags.Bottom;
			return a;
		}
	}
	public TextFlags PositionMatchFlags {
		get {
			TextFlags a = TextFlags.None;
			if (parent == null)
				return a;
			Rect b = parent.Bounds2;
			if (bounds.Left == b.Left)
				a |= TextFlags.Left;
			if (bounds.Top == b.Top)
				a |= TextFlags.Top;
			if (bounds.Right == b.Right)
				a |= TextFlags.Right;
			if (bounds.Bottom == b.Bottom)
				a |= TextFlags.Bottom;
			return a;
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
			// Clamped to content size minus view size. Example: content 500 wide in a 200-wide
			// view allows 0..300.
			Size2 a = new Size2(MathUtil.Clamp(value, 0, contentSize.X - bounds.Width), scroll.Y);
			if (scroll.Equals(a))
				return;
			scroll = a;
			MarkDirty();
		}
	}
	public Int32 ScrollY {
		get {
			return scroll.Y;
		}
		set {
			Size2 a = new Size2(scroll.X, MathUtil.Clamp(value, 0, contentSize.Y - bounds.Height));
			if (scroll.Equals(a))
				return;
			scroll = a;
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
			// Raised before the field changes. When collapsing, the MarkDirty inside RaiseChanged
			// still sees the old visibility and takes effect, while the MarkDirty below does not.
			if (visibility == ResultKind.Collapsed || value == ResultKind.Collapsed)
				RaiseChanged(CaseKind.Arrange);
			visibility = value;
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
	/// <summary>
	/// A disabled component clears hover and handles nothing. Register operands try TryHandleInput,
	/// then TryHandleEvent. Slot operands are ignored while collapsed.
	/// </summary>
	public bool Dispatch(ShaderOperand a) {
		bool b = hovered;
		bool x = false;
		if (visibility != ResultKind.Disabled) {
			switch (a.Stage) {
			case ProcessingStage.PointerEnter:
				b = true;
				break;
			case ProcessingStage.PointerLeave:
				b = false;
				break;
			}
			if (a.IsRegisterOperand) {
				x = TryHandleInput(a);
				if (!x)
					x = TryHandleEvent(a);
			} else if (a.IsSlotOperand && visibility != ResultKind.Collapsed) {
				x = HandleFocusInput(a);
				// A backward pressed slot on a non-topmost component opens it and counts as
				// handled.
				if (!x && !IsTopmost && a.IsSlot(SearchDirection.Backward, CodeFlags.Pressed)) {
					Open();
					x = true;
				}
			}
		} else
			b = false;
		// A redraw is flagged only when hover actually changes.
		if (hovered != b) {
			hovered = b;
			MarkDirty();
		}
		return x;
	}
	public void Open() {
		if (!capturable || parent == null)
			return;
		parent.SetActiveChild(this);
		Visibility = ResultKind.Visible;
		MarkDirty();
	}
	public void Close() {
		Panel a = parent;
		// Skips ancestors whose focused child is this and that are not capturable. The first other
		// ancestor is notified; if none exists, this component is notified.
		for (; a != null && ((Object)a.focusedChild == (Object)this && !a.capturable); a = a.parent) { }
		if (a != null) {
			a.OnChildInvalidated();
			return;
		}
		OnChildInvalidated();
	}
	public virtual GuiComponent FindTopmost() {
		if (IsTopmost)
			return this;
		return null;
	}
	public void Begin(RenderContext a) {
		OnRenderContextChanged(a);
	}
	public virtual void DetachRenderContext() {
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
	public virtual void TrySetSize(Size2 a) {
		MarkLayoutDirty();
	}
	[Hook]
	public virtual void Reserve(Int32 a) {
	}
	public virtual GuiComponent HitTestInteractive() {
		if (IsEffectivelyHovered)
			return this;
		return null;
	}
	[HotPath]
	public string Localize(string a) {
		if (StringUtil.IsNullOrEmpty(a))
			return a;
		// Null or empty input, or a missing or empty translation, returns the input unchanged.
		string b = StyleProperties.LocalizedText.Get(this, (string)null, new StyleSelector(a));
		if (b == null || b.Length <= 0)
			return a;
		return b;
	}
	public void SetLocalized(string a, string b) {
		StyleSelector x = new StyleSelector(a);
		// Null clears the override instead of storing null.
		if (b == null) {
			StyleProperties.LocalizedText.Reset(this, x);
			return;
		}
		StyleProperties.LocalizedText.Set(this, b, x);
	}
	public void Mark(RenderContext a) {
		ResultKind b = Visibility;
		if (b == ResultKind.Collapsed)
			return;
		EnsureLayout();
		Int32 x = scroll.X;
		Int32 y = scroll.Y;
		// Content is drawn in scrolled coordinates. The translation is undone before the disabled
		// overlay, so the overlay covers the unscrolled frame.
		a.Translate(-x, -y);
		Draw(a);
		if (layoutCallbacks != null) {
			Rect c = Rect.Create(0, 0, ContentWidth, ContentHeight);
			for (Int32 d = 0; d < layoutCallbacks.Count; ++d)
				layoutCallbacks.Get(d)(a, this, c);
		}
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
			a.DrawHorizontalLine(0, 0, w, horizontal);
			a.DrawHorizontalLine(0, h - 1, w, horizontal);
			a.DrawVerticalLine(0, 1, h - 1, vertical);
			a.DrawVerticalLine(w - 1, 1, h - 1, vertical);
		}
		if ((DockFlags & TextFlags.Baseline) != 0 && StyleProperties.DebugShowBaselines.Get(this))
			a.FillRect(0, ZOrder - 1, Width, 1, 4629700416936935423L, 0L);
		if (IsCapturable && StyleProperties.DebugShowCapture.Get(this))
			a.FillRect(0, 0, ContentWidth, ContentHeight, 0L, 4629700416936935423L);
		a.Translate(x, y);
		if (b == ResultKind.Disabled)
			a.FillRect(0, 0, Width, Height, 0L, renderState.Border & -9187061764859101185L);
	}
	public virtual bool Contains(float a) {
		if (!initialized) {
			initialized = true;
			OnInitialize();
		}
		bool b = false;
		if (redrawPending) {
			redrawPending = false;
			b = true;
		}
		if (highlightTime > 0f) {
			// Counts the highlight down by the elapsed time a; for example, 0.25 becomes 0.15
			// after a = 0.1. The component reports a redraw while it is fading.
			highlightTime = MathUtil.Clamp(highlightTime - a, 0f);
			b = true;
		}
		return b;
	}
	protected bool HasRenderTarget =>
		renderContext != null;
	protected GuiComponent() : base(false) {
		margin = Rect.Empty;
		padding = global::Margin.Zero;
		maxSize = Size2.Zero;
		size = Size2.Zero;
		bounds = Rect.Empty;
		scroll = Size2.Zero;
		contentSize = Size2.Zero;
		inputFilter = KeyBinding.Empty;
		// Dirty flags start true, so the first reads compute their values.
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
	protected void Register(bool a = true) {
		children.NotifyTyped(this);
		if (a)
			highlightTime = 0.25f;
	}
	protected Int64 SelectBorderColor(bool a) {
		Int64 b;
		// Precedence: topmost, then hover or highlight, then alternate or normal background.
		if (IsTopmost)
			b = renderState.ActiveBackground;
		else if (IsAnimating)
			b = renderState.HoverBackground;
		else
			b = a ? renderState.AlternateBackground : renderState.Background;
		return b;
	}
	protected virtual Int32 ComputeZOrder() {
		return StyleProperties.ZOrder.Get(this);
	}
	protected virtual Margin ComputeSize() {
		return padding;
	}
	protected virtual Size2 ComputePosition() {
		return maxSize.Max(StyleProperties.MinimumSize.Get(this)).Add(baseSize.Vertical, baseSize.Horizontal);
	}
	[Hook]
	protected virtual bool TryHandleInput(ShaderOperand a) {
		return false;
	}
	protected bool HandleArrowKeys(ShaderOperand a, CodeFlags b = CodeFlags.Pressed) {
		if (a.IsRegisterOrOther(KeyCode.Right, b)) {
			// Arrow keys step by the font's line height, so primaryBuffer must already be built.
			// Page keys step by the component height.
			ScrollX += primaryBuffer.LineHeight;
			return true;
		}
		if (a.IsRegisterOrOther(KeyCode.Left, b)) {
			ScrollX -= primaryBuffer.LineHeight;
			return true;
		}
		if (a.IsRegister(KeyCode.PageDown, b)) {
			ScrollY += Height;
			return true;
		}
		if (a.IsRegister(KeyCode.PageUp, b)) {
			ScrollY -= Height;
			return true;
		}
		if (a.IsRegisterOrOther(KeyCode.Down, b)) {
			ScrollY += primaryBuffer.LineHeight;
			return true;
		}
		if (a.IsRegisterOrOther(KeyCode.Up, b)) {
			ScrollY -= primaryBuffer.LineHeight;
			return true;
		}
		if (a.IsRegister(KeyCode.Home, b)) {
			// Home resets X first, then Y on a second press. End goes to the bottom first, then
			// far right; Int32.MaxValue relies on the setter's clamp.
			if (ScrollX != 0)
				ScrollX = 0;
			else
				ScrollY = 0;
			return true;
		}
		if (a.IsRegister(KeyCode.End, b)) {
			if (ScrollY < ContentHeight - Height)
				ScrollY = Int32.MaxValue;
			else
				ScrollX = Int32.MaxValue;
			return true;
		}
		return false;
	}
	protected virtual bool HandleFocusInput(ShaderOperand a) {
		if (capturable && a.IsSlotKind(SearchDirection.Forward))
			Open();
		return false;
	}
	protected void MarkDirty() {
		// Collapsed components never request a redraw.
		if (visibility == ResultKind.Collapsed)
			return;
		redrawPending = true;
	}
	protected override void ReleaseResources() {
		// Detaching from the parent comes first, while parent is still set.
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
	protected virtual void Draw(RenderContext a) {
	}
	protected virtual void BuildRenderTargets() {
		// Old handles are disposed before being replaced. This requires renderContext, which
		// EnsureLayout guarantees.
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
		Int32 a = StyleProperties.Padding.Get(this);
		// A negative padding style means the padding is taken from the primary font's line height.
		if (a < 0)
			a = TextMeasure.MeasureLineHeight(primaryBuffer);
		baseSize = new Margin(a);
	}
	protected void DrawFrame(bool a, Int32 b = 4) {
		renderContext.DrawFrame(ScrollX, ScrollY, Width, Height, b, SelectBorderColor(a), renderState.Border, BorderFlags.All);
	}
	protected void DrawTextSecondary(string a, Int32 b, Int32 x, TextFlags y) {
		Palette.DrawText(renderContext, secondaryBuffer, a, b, x, IsTopmost ? renderState.ActiveForeground : renderState.Foreground, renderState.Background, y);
	}
	protected void DrawTextPrimary(string a, Int32 b, Int32 x, TextFlags y) {
		Palette.DrawText(renderContext, primaryBuffer, a, b, x, renderState.PrimaryText, renderState.Background, y);
	}
	protected void RaiseChanged(CaseKind a = CaseKind.Layout) {
		if (a == CaseKind.None)
			return;
		// Any kind other than None dirties all three caches and forwards the kind to the parent.
		zOrderDirty = true;
		cachedSizeDirty = true;
		positionDirty = true;
		if (parent != null)
			parent.InvalidateLayout(a);
		MarkDirty();
	}
	[Hook]
	protected virtual void OnBoundsChanged() {
	}
	[Hook]
	protected internal virtual void OnAttached() {
	}
	protected internal virtual void OnRenderContextChanged(RenderContext a) {
		renderContext = a;
		MarkLayoutDirty();
	}
	protected internal virtual void ResetHover() {
		hovered = false;
	}
	protected virtual bool SetLayout(Rect a, Size2 b) {
		// If nothing changed, OnBoundsChanged is not called.
		if (a.Equals(bounds) && contentSize.Equals(b))
			return false;
		bounds = a;
		contentSize = b;
		// Reassigning re-clamps scroll to the new sizes; for example, content shrinking to 300
		// with width 200 pulls scroll 250 down to 100.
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
			EnsureLayout();
			position = ComputePosition();
		}
	}
	internal virtual bool TryHandleEvent(ShaderOperand a) {
		if (inputFilter.Matches(a)) {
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
		// The flag is set before applying DefaultState, because the Style setter's property
		// setters call EnsureStyle again.
		styleResolved = true;
		Style = DefaultState;
	}
	internal void SetAnchor(Int32 a, Int32 b, Int32 c) {
		anchor = new Edge(a, b, c);
	}
	internal void SetBoundsAndPosition(Int32 a, Int32 b, Int32 c) {
		SetLayout(Rect.Create(anchor.X, a, anchor.Y, b), new Size2(anchor.Length, c));
	}
	internal void EnsureLayout() {
		// Without a render context, layout stays dirty and is rebuilt on a later call.
		if (!layoutDirty || !HasRenderTarget)
			return;
		layoutDirty = false;
		BuildRenderTargets();
	}
	internal virtual void MarkLayoutDirty() {
		// An already-dirty layout raises no further change until EnsureLayout clears the flag.
		// Since the flag starts true, calls before the first build do nothing.
		if (layoutDirty)
			return;
		layoutDirty = true;
		RaiseChanged(CaseKind.Layout);
	}
	public static readonly LogChannel ComponentKey = LogFactory.GetChannel("Tinman.Engine.GUI.Component");
}
