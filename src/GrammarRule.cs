using System;

/// <summary>
/// A rule of a PEG grammar: a pattern that can be matched, combined with other rules and written
/// back as grammar text. PatternNode is the base of every rule node.
/// </summary>
internal interface GrammarRule : IEquatable<GrammarRule>
{
    Precedence Precedence { get; }
    bool MatchesEmpty { get; }
    bool Capture { get; }
    bool Match(ParserContext context, bool allowEmpty = true);
    bool Match(char c);
    bool MatchesChar(char c);
    bool StartsWith(char c);
    bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb);
    void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names);
    void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true);
    RuleAnalysis Analyze(IMutableList<GrammarRule> breadcrumb);
    GrammarRule FirstSet();
    void WriteWithPrecedence(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None);
    GrammarRule Sequence(GrammarRule next, bool prepend = false);
    GrammarRule Or(GrammarRule other, bool prepend = false);
    GrammarRule Named(string name);
    GrammarRule UnionWith(GrammarRule predicate, string name);
    GrammarRule SuffixWith(GrammarRule predicate, string name);
    GrammarRule ExceptWith(GrammarRule excluded);
    GrammarRule RepeatUntil(GrammarRule separator);
    GrammarRule Repeat(int min, int max);
    GrammarRule OneOrMore();
    GrammarRule ZeroOrMore();
    GrammarRule Optional();
    GrammarRule Lookahead();
    GrammarRule Greedy(bool greedy);
    GrammarRule Tagged();
    GrammarRule Untagged();
    GrammarRule Ignored();
    GrammarSymbol CreateReference(string name, GrammarRuleFlags flags, Grammar grammar = null);
}
