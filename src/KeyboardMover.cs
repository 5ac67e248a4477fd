/// <summary>
/// Turns held direction keys into a movement vector. Connect stores the visitor, and Contains asks
/// it which arrow keys and numeric-keypad keys are held, adds −1 or +1 per axis for each one (the
/// keypad corners change both axes) and stores (horizontal × value, vertical × value). Opposite
/// keys cancel, and Left plus NumPad7 gives horizontal −2, vertical +1. Without a connected
/// visitor, meaning before Connect or after Notify, nothing is updated. Contains always returns
/// false; the class never reports pending and never handles a dispatch.
/// </summary>
internal sealed class KeyboardMover : IChangeSource, IDispatcher, IHitTest
{
    private IDispatchVisitor visitor;

    private Point2 movement;

    public bool IsFixed {
        get {
            return false;
        }
    }

    bool IChangeSource.IsPending {
        get {
            return IsFixed;
        }
    }

    public KeyboardMover()
    {
        movement = Point2.Zero;
    }

    public bool Dispatch(ShaderOperand operand)
    {
        return false;
    }

    public void Connect(IDispatchVisitor newVisitor)
    {
        visitor = newVisitor;
    }

    public void Notify()
    {
        visitor = null;
    }

    public bool Contains(float value)
    {
        if (visitor == null) {
            return false;
        }
        int horizontal = 0;
        int vertical = 0;
        if (visitor.MatchesRegister(KeyCode.Left) || visitor.MatchesRegister(KeyCode.NumPad4)) {
            horizontal--;
        }
        if (visitor.MatchesRegister(KeyCode.Right) || visitor.MatchesRegister(KeyCode.NumPad6)) {
            horizontal++;
        }
        if (visitor.MatchesRegister(KeyCode.Down) || visitor.MatchesRegister(KeyCode.NumPad2)) {
            vertical--;
        }
        if (visitor.MatchesRegister(KeyCode.Up) || visitor.MatchesRegister(KeyCode.NumPad8)) {
            vertical++;
        }
        if (visitor.MatchesRegister(KeyCode.NumPad7)) {
            horizontal--;
            vertical++;
        }
        if (visitor.MatchesRegister(KeyCode.NumPad9)) {
            horizontal++;
            vertical++;
        }
        if (visitor.MatchesRegister(KeyCode.NumPad1)) {
            horizontal--;
            vertical--;
        }
        if (visitor.MatchesRegister(KeyCode.NumPad3)) {
            horizontal++;
            vertical--;
        }
        movement = new Point2(horizontal * value, vertical * value);
        return false;
    }
}
