using System;

internal sealed partial class Grammar
{
    /// <summary>
    /// Options of rules by name, set through GrammarBuilder.AddOption; null when there are none.
    /// </summary>
    internal IDictionaryBase<string, RuleInfo> Options;

    /// <summary>
    /// The rules tracked per input position while parsing (see ParserContext.GetMemo).
    /// </summary>
    internal GrammarSymbol[] MemoizedRules
    {
        get
        {
            var list = new System.Collections.Generic.List<GrammarSymbol>();
            foreach (GrammarSymbol rule in RuleMap.SecondValues)
            {
                if (rule.HasNode)
                {
                    list.Add(rule);
                }
            }
            return list.ToArray();
        }
    }

    [Configure]
    [Factory]
    public static GrammarBuilder Create(string text)
    {
        return Grammar.CreateRef(text);
    }

    [Configure]
    [Factory]
    public static GrammarBuilder Create(int text)
    {
        return Grammar.CreateRef(text);
    }

    public GrammarSymbol GetStartSymbol()
    {
        return this.StartRule();
    }

    /// <summary>
    /// Reads the rules of a grammar text parsed with the meta grammar.
    /// </summary>
    internal void Load(TokenReader context, NameSyntax cstGrammar, DirectedGraph<string> symbolTable)
    {
        this.ConsumeGrammar(context, cstGrammar, symbolTable);
    }

    /// <summary>
    /// Completes the grammar: applies the rule options, adds the implicit "#" rule when the
    /// grammar defines none, and indexes the captures and their names for parsing.
    /// </summary>
    internal void Seal()
    {
        if (this.Options != null)
        {
            foreach (string name in this.Options.FirstKeys)
            {
                NamedRule rule = this.FindRule(name) as NamedRule;
                if (rule != null)
                {
                    rule.Flags |= Options.GetValueOrDefault(name, null).Flags;
                }
            }
        }
        if (!this.RuleMap.ContainsKey("#"))
        {
            this.PutRule(SpecialRules.Whitespace.CreateReference("#", GrammarRuleFlags.Transparent, this));
        }
        this.LinkRules();
    }
}

/// <summary>The short-named Grammar calls of the documentation and label grammars.</summary>
internal sealed partial class Grammar
{
}

/// <summary>The Grammar calls of the C#, contract, version, WKT and config grammars.</summary>
internal sealed partial class Grammar
{
    /// <summary>Same as <see cref="Create(int)"/>.</summary>
    public static GrammarBuilder Begin(int text) => Create(text);

    /// <summary>Same as <see cref="Create(int)"/>.</summary>
    public static GrammarBuilder Of(int text) => Create(text);

    /// <summary>Same as <see cref="Create(string)"/>.</summary>
    public static GrammarBuilder Parse(string text) => CreateRef(text);

    /// <summary>The rules by name.</summary>
    public IDictionaryBase<string, GrammarSymbol> Symbols => RuleMap;

    /// <summary>The rule named <paramref name="name"/>; throws when the grammar has none.</summary>
    public GrammarSymbol GetSymbol(string name) => GetRule(name);

    /// <summary>Same as <see cref="GetSymbol"/>, for use in another grammar.</summary>
    public GrammarSymbol Named(string name) => GetRule(name);

    /// <summary>Same as <see cref="GetSymbol"/>, for use in another grammar.</summary>
    public GrammarSymbol WithName(string name) => GetRule(name);
}
