internal static class PressedStateExtensions
{
    /// <summary>
    /// Builds the modifier and button flags from the current key and button state.
    /// </summary>
    [HotPath]
    public static CodeFlags GetPressedFlags(this IDispatchVisitor a)
    {
        CodeFlags b = CodeFlags.None;
        if (a.MatchesRegister(KeyCode.Shift))
        {
            b |= CodeFlags.Shift;
        }

        if (a.MatchesRegister(KeyCode.Control))
        {
            b |= CodeFlags.Control;
        }

        if (a.MatchesRegister(KeyCode.Alt))
        {
            b |= CodeFlags.Alt;
        }

        if (a.MatchesSlot(SearchDirection.Left))
        {
            b |= CodeFlags.LeftButton;
        }

        if (a.MatchesSlot(SearchDirection.Middle))
        {
            b |= CodeFlags.MiddleButton;
        }

        if (a.MatchesSlot(SearchDirection.Right))
        {
            b |= CodeFlags.RightButton;
        }

        return b;
    }

    public static bool HasPressedFlag(this IDispatchVisitor a, CodeFlags b)
    {
        return (a.GetPressedFlags() & b) != 0;
    }
}
