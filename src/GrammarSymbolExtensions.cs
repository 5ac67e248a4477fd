/// <summary>
/// Decides whether a symbol counts as an ordinary rule: not flagged Add or TopLevel, not named "#",
/// and owned by a GrammarSymbol or NamedPatternNode.
/// </summary>
internal static class GrammarSymbolExtensions {
    public static bool IsRuleSymbol(this GrammarSymbol rule) {
        if ((rule.NodeType & (RuleType.Add | RuleType.TopLevel)) != 0) return false;
        var name = rule.RuleName; if (name == "#") return false;
        var parent = rule.ParentRule; return (parent is GrammarSymbol || parent is NamedPatternNode);
    }
}
