/// <summary>How the pointer is shown and grabbed while a mode, widget or window holds the input.</summary>
internal enum ChangeKind
{
    None = 0,
    Default,
    Transition,
    TopDown,
    ThirdPerson,
    All
}
