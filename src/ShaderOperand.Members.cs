/// <summary>Readings of an input event under the names the widgets use, and the copies moved by an offset.</summary>
internal sealed partial class ShaderOperand
{
    public static readonly ShaderOperand CloseRequest = new ShaderOperand(SearchDirection.None, '\0', KeyCode.None, Size2.Zero, Size2.Zero, 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Close, CodeFlags.None);
    public static readonly ShaderOperand Exit = new ShaderOperand(SearchDirection.None, '\0', KeyCode.None, Size2.Zero, Size2.Zero, 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Exit, CodeFlags.None);

    /// <summary>The pointer position.</summary>
    public Size2 Position => First;
    public Size2 Location => First;
    /// <summary>The scroll or drag amount of a Range event.</summary>
    public Size2 Delta => Second;

    public ProcessingStage Kind => Stage;
    public ProcessingStage Phase => Stage;
    /// <summary>The modifier keys held.</summary>
    public CodeFlags Modifiers => Flags & CodeFlags.ModifierMask;

    /// <summary>The typed character.</summary>
    public char Character => Symbol;

    /// <summary>A copy with the position moved by (dx, dy).</summary>
    public ShaderOperand WithPosition(int dx, int dy)
    {
        if (dx == 0 && dy == 0)
            return this;
        return new ShaderOperand(Slot, Symbol, Register, new Size2(First.X + dx, First.Y + dy), Second, Count, Time, Stage, Flags);
    }

    public ShaderOperand Offset(int dx, int dy) => WithPosition(dx, dy);

    /// <summary>A copy carrying flags instead of the current ones.</summary>
    public ShaderOperand WithFlags(CodeFlags flags)
    {
        if (flags == Flags)
            return this;
        return new ShaderOperand(Slot, Symbol, Register, First, Second, Count, Time, Stage, flags);
    }

    public bool Equals(ShaderOperand other)
    {
        return other is object && Slot == other.Slot && Symbol == other.Symbol && Register == other.Register && Flags == other.Flags
            && First.Equals(other.First) && Second.Equals(other.Second) && Count == other.Count && Time == other.Time && Stage == other.Stage;
    }
}
