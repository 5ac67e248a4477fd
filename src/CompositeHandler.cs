internal sealed partial class CompositeHandler : IHitTest, IStartable, IChangeSource, IDispatcher, IRenderEvents
{
    /// <summary>
    /// Set by Begin and cleared by End. It is not read anywhere else in this class.
    /// </summary>
    private RenderContext context;

    private IIndexedList<IRenderEvents> renderHandlers;

    private IDispatchVisitor visitor;

    private IIndexedList<IDispatcher> dispatchers;

    private IIndexedList<IChangeSource> changeSources;

    private IIndexedList<IStartable> startables;

    /// <summary>
    /// Only recorded here. Each render handler receives the count as well.
    /// </summary>
    private int reserved;

    private Size2 size;

    private IIndexedList<IHitTest> hitTests;

    /// <summary>
    /// True as soon as any change source is pending. It is false when there are no change sources
    /// at all.
    /// </summary>
    public bool HasActiveHandlers {
        get {
            if (changeSources == null) {
                return false;
            }
            for (int i = 0; i < changeSources.Length; i++) {
                if (changeSources.GetAt(i).IsPending) {
                    return true;
                }
            }
            return false;
        }
    }

    bool IChangeSource.IsPending {
        get {
            return HasActiveHandlers;
        }
    }

    public CompositeHandler()
    {
        size = Size2.Empty;
    }

    public bool Dispatch(ShaderOperand operand)
    {
        // With no dispatchers, nothing handles the operand.
        if (dispatchers == null) {
            return false;
        }
        for (int i = 0; i < dispatchers.Length; i++) {
            // Stops at the first dispatcher that handles the operand, so later dispatchers do not
            // see it.
            if (dispatchers.GetAt(i).Dispatch(operand)) {
                return true;
            }
        }
        return false;
    }

    public void Begin(RenderContext renderContext)
    {
        context = renderContext;
        if (renderHandlers == null) {
            return;
        }
        for (int i = 0; i < renderHandlers.Length; i++) {
            renderHandlers.GetAt(i).Begin(renderContext);
        }
    }

    public void End()
    {
        // Clears the stored context and size before the handlers are told, so the composite itself
        // holds no frame state after End.
        context = null;
        size = Size2.Empty;
        if (renderHandlers == null) {
            return;
        }
        for (int i = 0; i < renderHandlers.Length; i++) {
            renderHandlers.GetAt(i).End();
        }
    }

    public void TrySetSize(Size2 newSize)
    {
        // The size is stored even when there are no handlers to pass it to.
        size = newSize;
        if (renderHandlers == null) {
            return;
        }
        for (int i = 0; i < renderHandlers.Length; i++) {
            renderHandlers.GetAt(i).TrySetSize(newSize);
        }
    }

    public void Reserve(int count)
    {
        reserved = count;
        if (renderHandlers == null) {
            return;
        }
        for (int i = 0; i < renderHandlers.Length; i++) {
            renderHandlers.GetAt(i).Reserve(count);
        }
    }

    public void Connect(IDispatchVisitor newVisitor)
    {
        // Remembers the visitor and connects every change source to the same one. Notify undoes
        // this by clearing it and notifying them all.
        visitor = newVisitor;
        if (changeSources == null) {
            return;
        }
        for (int i = 0; i < changeSources.Length; i++) {
            changeSources.GetAt(i).Connect(newVisitor);
        }
    }

    public void Notify()
    {
        visitor = null;
        if (changeSources == null) {
            return;
        }
        for (int i = 0; i < changeSources.Length; i++) {
            changeSources.GetAt(i).Notify();
        }
    }

    public void Start()
    {
        if (startables == null) {
            return;
        }
        for (int i = 0; i < startables.Length; i++) {
            startables.GetAt(i).Start();
        }
    }

    public bool Contains(float value)
    {
        if (hitTests == null) {
            return false;
        }
        // Uses |= without stopping early, so every hit test runs even after one has returned true.
        // For example, a KeyboardMover still updates its movement.
        bool result = false;
        for (int i = 0; i < hitTests.Length; i++) {
            result |= hitTests.GetAt(i).Contains(value);
        }
        return result;
    }
}
