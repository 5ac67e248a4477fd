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
}
