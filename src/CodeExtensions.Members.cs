using System.Collections.Generic;

internal static partial class CodeExtensions
{
    /// <summary>
    /// Const members are literals, static readonly fields are constants, anything else is variable.
    /// </summary>
    public static Constness GetConstness(Symbol symbol)
    {
        if (symbol is EmptyMember)
            return Constness.Literal;
        if (symbol is OwnerScope && symbol.IsStatic && symbol.IsReadonly)
            return Constness.Constant;
        return Constness.Variable;
    }

    /// <summary>
    /// Fields are data members; a constant of primitive type is one as well, any other constant
    /// is written as a method returning its value.
    /// </summary>
    public static MemberKind GetMemberKind(Symbol symbol)
    {
        if (symbol is OwnerScope)
            return MemberKind.Field;
        if (symbol is EmptyMember constant)
            return constant.Scope4.Target.SatisfiesConstraint(SymbolKind.Primitive) ? MemberKind.Field : MemberKind.Method;
        return MemberKind.Method;
    }

    /// <summary>
    /// None without an initializer, Constant for one whose value is known when compiling, Computed
    /// for one that runs at start-up.
    /// </summary>
    public static InitializerKind GetInitializerKind(Symbol member)
    {
        ReferenceNode.SingleReference<CallableSymbol> initializer = member is EmptyMember constant ? constant.Arguments : member is OwnerScope field ? field.CallableRef : null;
        if (initializer == null || initializer.IsDefault)
            return InitializerKind.None;
        return initializer.Target.IsDefinite ? InitializerKind.Constant : InitializerKind.Computed;
    }

    /// <summary>
    /// A field marked as a value is stored inline in its owner; any other through a reference.
    /// </summary>
    public static StorageKind GetStorageKind(OwnerScope field)
    {
        return AnnotationExtensions.HasAnnotation(field, WellKnownNames.ValueName) ? StorageKind.Inline : StorageKind.Reference;
    }

    /// <summary>
    /// The instance fields a constructor initializes in its member initializer list: the given
    /// ones and those that need explicit initialization.
    /// </summary>
    public static IEnumerable<OwnerScope> EnumerateFields(DeclarationBase owner, ISequence<OwnerScope> included)
    {
        return EnumerateStaticMembers(owner, included);
    }

    /// <summary>
    /// Orders declarations that are not managed types before managed ones; the comparison the
    /// header dependency order sorts each ready group by.
    /// </summary>
    public static int IsManagedType(DeclarationBase a, DeclarationBase b)
    {
        return IsManagedType(a).CompareTo(IsManagedType(b));
    }
}
