/// <summary>An attribute's arguments as the rules its readers check (see AttributeArgumentExtensions).</summary>
internal sealed partial class AttributeSymbol : IRuleSetSource
{
    IReadOnlyList<Expression> IRuleSetSource.Rules => arguments;

    /// <summary>The arguments of the attribute have the Argument role; other expressions none.</summary>
    public RuleFlags GetFlags(Expression expression)
    {
        for (int i = 0; i < arguments.Length; i++)
        {
            if (arguments.GetAt(i) == expression)
                return RuleFlags.Argument;
        }
        return RuleFlags.None;
    }
}
