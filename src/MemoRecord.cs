/*
 * Immutable record of one parse expectation: the input position, the symbol it is reported under
 * and the expected rule, with both objects compared by identity.
 */
using System;

[SecondMarker, Flag]
internal struct MemoRecord : IEquatable<MemoRecord> {
    public readonly GrammarSymbol symbol;
    public readonly int startIndex;
    public readonly GrammarRule rule;
    [Skip]
    public bool Equals(MemoRecord other) {
        return ReferenceEquals(symbol, other.symbol) && startIndex == other.startIndex && ReferenceEquals(rule, other.rule);
    }
    internal MemoRecord(int pos, GrammarSymbol symbol, GrammarRule rule) {
        startIndex = pos;
        this.symbol = symbol;
        this.rule = rule;
    }
}
