using System;

/// <summary>
/// Flags of a grammar rule: '!' makes it atomic, '?' transparent; Terminal marks rules that
/// reference no non-terminal rule.
/// </summary>
[Flags]
internal enum GrammarRuleFlags
{
    None = 0,
    Atomic = 1,
    Transparent = 2,
    Terminal = 4
}
