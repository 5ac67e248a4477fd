using System;

/// <summary>
/// How an active rule takes part in failure reports: Add rules name the context of a failure,
/// TopLevel rules are reported in place of the rules that failed inside them.
/// </summary>
[Flags]
internal enum RuleType
{
    None = 0,
    Add = 1,
    TopLevel = 2
}
