using System.Collections.Generic;
using System.Linq;

internal abstract partial class CallableSymbol
{
    /// <summary>
    /// A call can be made through this node when it stands for an invocation.
    /// </summary>
    private bool ComputeIsCallable()
    {
        return Visibility == ExprKind.Invocation;
    }

    /// <summary>
    /// A candidate applies when it takes as many parameters as this call (a method call or an
    /// object creation) has arguments, not counting its implicit leading parameter.
    /// </summary>
    private bool IsApplicable(IContainer candidate)
    {
        if (candidate == null)
            return false;
        int count = candidate.Parameters.Count - (candidate.HasImplicitParameter ? 1 : 0);
        int arguments = this is MemberGroup2 call ? call.Children.Count : this is OverloadSet3 creation ? creation.Alternatives.Count : 0;
        return count == arguments;
    }

    /// <summary>
    /// True when each argument's type fits the parameter at its place; the arguments line up with
    /// the last parameters, so an implicit leading parameter is skipped. With
    /// <paramref name="exact"/> the types must match, else an argument may also be a subtype, or null
    /// (which has no type) for a reference type.
    /// </summary>
    private static bool Matches(bool exact, IEnumerable<ParameterDeclaration> parameters, ItemList<CallableSymbol> arguments)
    {
        ParameterDeclaration[] declared = parameters.ToArray();
        CallableSymbol[] given = arguments.ToArray();
        int offset = declared.Length - given.Length;
        if (offset < 0)
            return false;
        for (int i = 0; i < given.Length; i++)
        {
            LookupResult parameterType = declared[offset + i].Type.Target;
            LookupResult argumentType = given[i].ReturnType;
            if (argumentType == null)
                return false;
            if (!argumentType.MatchesType(parameterType) && (exact || !argumentType.IsSubtypeOf(parameterType) && !(argumentType.IsEmpty && parameterType.SatisfiesConstraint(SymbolKind.ReferenceType))))
                return false;
        }
        return true;
    }
}
