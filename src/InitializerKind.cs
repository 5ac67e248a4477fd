/// <summary>
/// How a constructor or a static member is initialized: a constructor with no initializer
/// (None), one calling this(...) or base(...), an implicit base call; a member with a constant
/// value or one computed at start-up.
/// </summary>
internal enum InitializerKind
{
    None,
    This,
    Base,
    Implicit,
    Constant,
    Computed
}
