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
}
