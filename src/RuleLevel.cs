/// <summary>
/// The level a [Rule] method is declared with.
/// </summary>
internal enum RuleLevel
{
    Documentation,
    Warning,
    Error
}
