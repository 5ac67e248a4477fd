/// <summary>
/// How a member or value is reached and who owns what it yields: the visibility kinds the
/// emitters read and the ownership kinds the dispose rules compare.
/// </summary>
internal enum ExprKind
{
    None = 0,
    Invocation,
    Constant,
    Variable,
    Local,
    Exported,
    Marshalled,
    Impure,
    Borrowed = None,
    Owned = Local,
    Created = Invocation,
    Transferred = Exported,
}
