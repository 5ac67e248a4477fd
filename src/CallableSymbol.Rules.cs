using System;

internal abstract partial class CallableSymbol
{
    /// <summary>
    /// The member this expression invokes or reads: the overload a call picked, or the member a
    /// name refers to; null for anything else.
    /// </summary>
    public Symbol Callee
    {
        get
        {
            if (this is MemberGroup2 call)
                return call.Scope5.OptionalItem as Symbol;
            if (this is TypeArgument name)
                return name.Argument.OptionalItem as Symbol;
            return null;
        }
    }

    /// <summary>
    /// The comment that stands right before the statement holding this expression (the last of a
    /// run of comment lines); null when the statement has no comment before it.
    /// </summary>
    public NamedNode Trivia
    {
        get
        {
            Statement2 statement = FindAncestor<Statement2>();
            return statement == null ? null : ObjectTreeUtil.PreviousSibling(statement) as NamedNode;
        }
    }
}
