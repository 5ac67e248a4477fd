/// <summary>
/// Builds a CodeFlags set from an IDispatchVisitor's current state by asking it about Shift,
/// Control, Alt and the left, middle and right buttons; HasPressedFlag tests that set against a
/// mask.
/// </summary>
internal static class PressedStateExtensions
{
    [HotPath]
    public static CodeFlags GetPressedFlags(this IDispatchVisitor visitor)
    {
        CodeFlags flags = CodeFlags.None;
        if (visitor.MatchesRegister(KeyCode.Shift))
        {
            flags |= CodeFlags.Shift;
        }

        if (visitor.MatchesRegister(KeyCode.Control))
        {
            flags |= CodeFlags.Control;
        }

        if (visitor.MatchesRegister(KeyCode.Alt))
        {
            flags |= CodeFlags.Alt;
        }

        if (visitor.MatchesSlot(SearchDirection.Left))
        {
            flags |= CodeFlags.LeftButton;
        }

        if (visitor.MatchesSlot(SearchDirection.Middle))
        {
            flags |= CodeFlags.MiddleButton;
        }

        if (visitor.MatchesSlot(SearchDirection.Right))
        {
            flags |= CodeFlags.RightButton;
        }

        return flags;
    }

    /// <summary>
    /// True when any one of the given flags is pressed, not all of them: Shift|Control with only
    /// Shift held returns true.
    /// </summary>
    public static bool HasPressedFlag(this IDispatchVisitor visitor, CodeFlags flags)
    {
        return (visitor.GetPressedFlags() & flags) != 0;
    }
}
