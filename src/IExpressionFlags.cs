/// <summary>A node that assigns rule flags to the expressions it contains.</summary>
internal interface IExpressionFlags
{
    RuleFlags GetFlags(Expression expression);
}
