using System.Collections;
using System.Collections.Generic;

/// <summary>
/// What a member may throw: the exception types that a <see cref="ChildCollector"/> found, each
/// with the strongest severity it was reported with, in the order they were first found.
/// </summary>
internal sealed class Signature : IEnumerable<DeclarationBase>
{
    private readonly DeclarationBase[] types;
    private readonly Dictionary<DeclarationBase, ThrowSeverity> levels;

    public Signature(DeclarationBase[] types, Dictionary<DeclarationBase, ThrowSeverity> levels)
    {
        this.types = types;
        this.levels = levels;
    }

    public DeclarationBase[] Types => types;

    public DeclarationBase[] Targets => types;

    public DeclarationBase[] ThrownTypes => types;

    /// <summary>
    /// The strongest severity of all types; None when there are none.
    /// </summary>
    public ThrowSeverity OverallSeverity
    {
        get
        {
            ThrowSeverity result = ThrowSeverity.None;
            foreach (ThrowSeverity level in levels.Values)
            {
                if (level > result)
                    result = level;
            }
            return result;
        }
    }

    public ThrowSeverity ThrowLevel => OverallSeverity;

    /// <summary>Same as <see cref="OverallSeverity"/>: Throws when the code certainly throws.</summary>
    public ThrowSeverity Outcome => OverallSeverity;

    /// <summary>
    /// The severity of one type; None for a type that is not in the signature.
    /// </summary>
    public ThrowSeverity GetSeverity(DeclarationBase type)
    {
        ThrowSeverity level;
        return type != null && levels.TryGetValue(type, out level) ? level : ThrowSeverity.None;
    }

    public IEnumerator<DeclarationBase> GetEnumerator()
    {
        return ((IEnumerable<DeclarationBase>)types).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
