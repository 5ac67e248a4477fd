/*
 * An immutable operand that pairs a ProcessingStage with a register (KeyCode), a slot
 * (SearchDirection) or a symbol character, plus two Size2 values, a count, flags and the elapsed
 * milliseconds at creation. Each factory fixes the stage for one kind of operand and fills only
 * the identity field that kind uses, leaving the other as None. The predicates then test stage,
 * identity and modifier bits together, so a caller must ask with the stage-specific method that
 * matches how the operand was built. The four static instances are marker operands carrying only a
 * stage.
 */
using System;

[Singleton]
internal sealed partial class ShaderOperand : IEquatable<ShaderOperand>, IDispatchVisitor
{
    /// <summary>
    /// Start, Terminator and Separator are built once at type initialization, so their Time is the
    /// elapsed milliseconds at that moment, not when they are later used.
    /// </summary>
    public static readonly ShaderOperand Start = new ShaderOperand(SearchDirection.None, '\0', KeyCode.None, new Size2(0, 0), new Size2(0, 0), 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Start, CodeFlags.None);
    public static readonly ShaderOperand Terminator = new ShaderOperand(SearchDirection.None, '\0', KeyCode.None, new Size2(0, 0), new Size2(0, 0), 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Terminator, CodeFlags.None);
    public static readonly ShaderOperand Separator = new ShaderOperand(SearchDirection.None, '\0', KeyCode.None, new Size2(0, 0), new Size2(0, 0), 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Separator, CodeFlags.None);
    /// <summary>
    /// Default differs from the other markers by stage None and a Time of 0.
    /// </summary>
    public static readonly ShaderOperand Default = new ShaderOperand(SearchDirection.None, '\0', KeyCode.None, new Size2(0, 0), new Size2(0, 0), 0, 0, ProcessingStage.None, CodeFlags.None);
    public readonly SearchDirection Slot;
    public readonly char Symbol;
    public readonly KeyCode Register;
    public readonly CodeFlags Flags;
    public readonly Size2 First;
    public readonly Size2 Second;
    public readonly int Count;
    public readonly int Time;
    public readonly ProcessingStage Stage;

    [Factory]
    public static ShaderOperand CreateSymbol(char symbol, Size2 value, CodeFlags flags = CodeFlags.None)
    {
        // Flags are masked with SymbolMask, so any bit outside that mask passed by the caller is
        // dropped.
        return new ShaderOperand(SearchDirection.None, symbol, KeyCode.None, value, Size2.Zero, 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Symbol, flags & CodeFlags.SymbolMask);
    }

    [Factory]
    public static ShaderOperand CreateRegister(KeyCode register, Size2 value, CodeFlags flags)
    {
        // Register and slot factories come in matching pairs for the Single, Alt and Wide stages,
        // differing only in which identity field is set; the Final stage exists only for
        // registers.
        return new ShaderOperand(SearchDirection.None, '\0', register, value, Size2.Zero, 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Single, flags);
    }

    [Factory]
    public static ShaderOperand CreateSlot(SearchDirection slot, Size2 value, CodeFlags flags)
    {
        return new ShaderOperand(slot, '\0', KeyCode.None, value, Size2.Zero, 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Single, flags);
    }

    [Factory]
    public static ShaderOperand CreateRange(Size2 address, Size2 value, int size, CodeFlags flags)
    {
        // The only factory that fills Second and Count.
        return new ShaderOperand(SearchDirection.None, '\0', KeyCode.None, address, value, size, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Range, flags);
    }

    [Factory]
    public static ShaderOperand CreateWithFirst(Size2 address)
    {
        // First- and Second-stage operands store the address in First and carry no flags.
        return new ShaderOperand(SearchDirection.None, '\0', KeyCode.None, address, Size2.Zero, 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.First, CodeFlags.None);
    }

    [Factory]
    public static ShaderOperand CreateWithSecond(Size2 address)
    {
        return new ShaderOperand(SearchDirection.None, '\0', KeyCode.None, address, Size2.Zero, 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Second, CodeFlags.None);
    }

    [Factory]
    public static ShaderOperand CreateRegisterAlt(KeyCode register, Size2 value, CodeFlags flags)
    {
        return new ShaderOperand(SearchDirection.None, '\0', register, value, Size2.Zero, 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Alt, flags);
    }

    [Factory]
    public static ShaderOperand CreateSlotAlt(SearchDirection slot, Size2 value, CodeFlags flags)
    {
        return new ShaderOperand(slot, '\0', KeyCode.None, value, Size2.Zero, 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Alt, flags);
    }

    [Factory]
    public static ShaderOperand CreateRegisterWide(KeyCode register, Size2 value, CodeFlags flags)
    {
        return new ShaderOperand(SearchDirection.None, '\0', register, value, Size2.Zero, 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Wide, flags);
    }

    [Factory]
    public static ShaderOperand CreateSlotWide(SearchDirection slot, Size2 value, CodeFlags flags)
    {
        return new ShaderOperand(slot, '\0', KeyCode.None, value, Size2.Zero, 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Wide, flags);
    }

    [Factory]
    public static ShaderOperand CreateRegisterFinal(KeyCode register, Size2 value, CodeFlags flags)
    {
        return new ShaderOperand(SearchDirection.None, '\0', register, value, Size2.Zero, 0, PlatformInfo.ElapsedMilliseconds, ProcessingStage.Final, flags);
    }

    public bool HasFlagOne
    {
        get { return (Flags & CodeFlags.FlagOne) != 0; }
    }

    public bool HasFlagFour
    {
        get { return (Flags & CodeFlags.FlagFour) != 0; }
    }

    public bool HasFlagTwo
    {
        get { return (Flags & CodeFlags.FlagTwo) != 0; }
    }

    public bool IsRegisterOperand
    {
        // A Symbol operand counts as a register operand whatever its Register value; the other
        // listed stages need a Register other than None, and Final is not part of IsSlotOperand.
        get { return Stage == ProcessingStage.Symbol || ((Stage == ProcessingStage.Alt || Stage == ProcessingStage.Wide || Stage == ProcessingStage.Single || Stage == ProcessingStage.Final) && Register != KeyCode.None); }
    }

    public bool IsSlotOperand
    {
        // Range, First and Second stages count as slot operands without looking at Slot.
        get { return Stage == ProcessingStage.Range || Stage == ProcessingStage.First || Stage == ProcessingStage.Second || ((Stage == ProcessingStage.Alt || Stage == ProcessingStage.Wide || Stage == ProcessingStage.Single) && Slot != SearchDirection.None); }
    }

    [HotPath]
    public bool HasFlags(CodeFlags flags)
    {
        // Every requested bit must be present, so passing CodeFlags.None returns true; HasAnyFlag
        // with None returns false and LacksFlags with None returns true.
        return (Flags & flags) == flags;
    }

    [HotPath]
    public bool HasAnyFlag(CodeFlags flags)
    {
        return (Flags & flags) != 0;
    }

    [HotPath]
    public bool LacksFlags(CodeFlags flags)
    {
        return (Flags & flags) == 0;
    }

    [HotPath]
    public bool IsRegister(KeyCode register, CodeFlags modifiers = CodeFlags.None)
    {
        // Only ModifierMask bits are compared, and they must equal modifiers exactly, so an
        // operand carrying any modifier fails IsRegister(k) with the default None.
        return Stage == ProcessingStage.Single && this.Register == register && (Flags & CodeFlags.ModifierMask) == modifiers;
    }

    [HotPath]
    public bool IsSlot(SearchDirection slot, CodeFlags modifiers = CodeFlags.None)
    {
        return Stage == ProcessingStage.Single && this.Slot == slot && (Flags & CodeFlags.ModifierMask) == modifiers;
    }

    [HotPath]
    public bool MatchesRegister(KeyCode register)
    {
        CodeFlags modifier;
        // An Alt operand for the same register matches outright; otherwise the register is mapped
        // to a modifier flag through InputNames, and the operand matches when that flag is set on
        // it, whatever its stage. A mapping of 0 means no match.
        if (IsRegisterKind(register))
            return true;

        modifier = InputNames.KeyModifierFlag(register);
        return modifier != 0 && HasFlags(modifier);
    }

    [HotPath]
    public bool MatchesSlot(SearchDirection slot)
    {
        CodeFlags modifier;
        if (IsSlotKind(slot))
            return true;

        // Same two-step test as MatchesRegister, with the slot mapped through MouseButtonFlag.
        modifier = InputNames.MouseButtonFlag(slot);
        return modifier != 0 && HasFlags(modifier);
    }

    [HotPath]
    public bool IsRegisterKind(KeyCode register)
    {
        return Stage == ProcessingStage.Alt && this.Register == register;
    }

    [HotPath]
    public bool IsSlotKind(SearchDirection slot)
    {
        return Stage == ProcessingStage.Alt && this.Slot == slot;
    }

    [HotPath]
    public bool IsRegisterOrOther(KeyCode register, CodeFlags modifiers = CodeFlags.None)
    {
        // Accepts either an Alt-stage or a Final-stage operand for this register, in both cases
        // with exactly the given modifiers.
        return (IsRegisterKind(register) && (Flags & CodeFlags.ModifierMask) == modifiers) || IsRegisterWithFlags(register, modifiers);
    }

    [HotPath]
    public bool IsRegisterAlt(KeyCode register)
    {
        // IsRegisterAlt and IsSlotAlt test the Wide stage and ignore flags entirely.
        return Stage == ProcessingStage.Wide && this.Register == register;
    }

    [HotPath]
    public bool IsSlotAlt(SearchDirection slot)
    {
        return Stage == ProcessingStage.Wide && this.Slot == slot;
    }

    [HotPath]
    public bool IsRegisterWithFlags(KeyCode register, CodeFlags modifiers = CodeFlags.None)
    {
        return Stage == ProcessingStage.Final && this.Register == register && (Flags & CodeFlags.ModifierMask) == modifiers;
    }

    [HotPath]
    public ShaderOperand IsAt(Size2 position)
    {
        // IsAt does not compare positions; it returns the result of WithPosition built from the
        // Width and Height of position.
        return this.WithPosition(position.Width, position.Height);
    }

    /// <summary>
    /// The constructor is private, so operands come only from the static instances and factories
    /// inside this type.
    /// </summary>
    private ShaderOperand(SearchDirection slot, char symbol, KeyCode register, Size2 first, Size2 second, int count, int time, ProcessingStage stage, CodeFlags flags)
    {
        this.Slot = slot;
        this.Symbol = symbol;
        this.Register = register;
        this.First = first;
        this.Second = second;
        this.Count = count;
        this.Time = time;
        this.Stage = stage;
        this.Flags = flags;
    }
}
