/// <summary>
/// The separator of a conditional expression.
/// </summary>
internal enum ConditionalOperator
{
}
