internal partial struct KeyBinding
{
    /// <summary>True when the binding has no key and no button (IsEmpty).</summary>
    public bool aphp => IsEmpty;
}
