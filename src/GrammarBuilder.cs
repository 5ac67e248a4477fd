/*
 * Assembles a Grammar from added rule objects, an optional start rule name, per-rule options and
 * grammar text. AddRule, SetStartSymbol and AddOption only record state and return the builder for
 * chaining. Build walks the added rules and the rules reached through CollectTerminals, registers
 * each by name, parses _text with the meta grammar's start symbol, and loads that tree together
 * with the rule-name reference graph. Build disposes the builder in a finally block, so one
 * builder yields at most one grammar.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Represents a grammar builder.
/// </summary>
internal sealed partial class GrammarBuilder : DisposableBase {
    /// <summary>
    /// Rules passed to AddRule, kept in an identity-compared buffer; they seed the worklist in
    /// Build.
    /// </summary>
    private IMutableList<GrammarSymbol> _rules;
    [Borrowed]
    private Grammar _grammar;
    /// <summary>
    /// Grammar text that Build parses with the meta grammar; it is cleared on release.
    /// </summary>
    private string _text;

    /// <summary>
    /// Builds the grammar and disposes the builder.
    /// </summary>
    /// <param name="mapping">If is not null, the references between rules will be stored in this graph.</param>
    [Releases, Configure]
    public Grammar Build(DirectedGraph<GrammarSymbol> mapping = null) {
        try {
            // Rule-name edges gathered during the walk. They are passed to Load and, when mapping
            // is given, translated into symbol edges; the inner finally disposes them.
            var references = new DirectedGraph<string>(StringUtil.AreEqual);
            try {
                if (_rules.Length > 0) {
                    IMutableList<GrammarSymbol> queue = new KeyBuffer<GrammarSymbol>(new Equality<GrammarSymbol>(Comparers<GrammarSymbol>.Identity), 12);
                    queue.AddRange(_rules);
                    // The worklist runs in passes: each pass snapshots and clears the queue, so
                    // rules found during a pass are handled in the next one. A name already in
                    // RuleMap is not queued again, which ends the loop once no new names appear.
                    while (queue.Length > 0) {
                        GrammarSymbol[] items = queue.ToArray();
                        queue.Clear();
                        foreach (GrammarSymbol rule in items) {
                            GrammarSymbol existing;
                            // A name seen for the first time is registered. Meeting the same
                            // object again is allowed, but a different object under an existing
                            // name throws RequireNewRule.
                            if ((existing = _grammar.RuleMap.GetValueOrDefault(rule.RuleName, null)) == null) {
                                _grammar.RuleMap.SetValue(rule.RuleName, rule);
                                _grammar.Dependents.IndexOf(rule.ParentGrammar, true);
                            } else if (!ReferenceEquals(existing, rule)) {
                                throw ExpressionHelper.RequireNewRule("GrammarBuilder.Build", rule.RuleName);
                            }

                            // Every collected symbol gets an edge from this rule's name, even if
                            // it is already registered; only unregistered names are queued.
                            IMutableList<GrammarSymbol> list = new KeyBuffer<GrammarSymbol>(new Equality<GrammarSymbol>(Comparers<GrammarSymbol>.Identity), 12);
                            ((GrammarRule)rule).CollectTerminals(list, false);
                            foreach (GrammarSymbol node in list) {
                                references.AddEdge(rule.RuleName, node.RuleName);
                                if (!_grammar.RuleMap.ContainsKey(node.RuleName)) {
                                    queue.Add(node);
                                }
                            }
                        }
                    }
                }

                TokenReader reader = TokenReader.Create(_text);
                GrammarSymbol metaStart = Grammar.LazyInstance.GetInstance().GetStartSymbol();
                _grammar.Load(reader, ParserExtensions.ParseToTree(metaStart, reader), references);

                // A start name set through SetStartSymbol must name a registered rule; with no
                // start name the check is skipped.
                if (_grammar.StartRuleName != null && !_grammar.RuleMap.ContainsKey(_grammar.StartRuleName)) {
                    throw ExpressionHelper.RequireRule("GrammarBuilder.Build", _grammar.StartRuleName);
                }

                // The result is taken before Seal and before the outer finally disposes the
                // builder, whose ReleaseResources disposes _grammar.
                var result = (Grammar)_grammar.TryAcquire();

                if (mapping != null) {
                    // Each string edge is re-expressed between the registered rule objects found
                    // by name, so an edge from "expr" to "term" links those two GrammarSymbol
                    // instances.
                    foreach (GraphEdge<string> edge in references.Edges) {
                        GraphNode<string> from = edge.From;
                        GraphNode<string> to = edge.To;
                        GrammarSymbol rule = _grammar.FindRule(from.Value);
                        GrammarSymbol node = _grammar.FindRule(to.Value);
                        mapping.AddEdge(rule, node);
                    }
                }

                _grammar.Seal();

                return result;
            } finally {
                references.Dispose();
            }
        } finally {
            Dispose();
        }
    }

    /// <summary>
    /// Sets the start rule for parsing.
    /// </summary>
    /// <param name="name">The name of the rule.</param>
    [Releases, Configure]
    public GrammarBuilder SetStartSymbol(string name) {
        _grammar.StartRuleName = name;
        return this;
    }
    /// <summary>
    /// Adds the specified rule definition.
    /// </summary>
    [Releases, Configure]
    public GrammarBuilder AddRule(GrammarSymbol rule) {
        _rules.Add(rule);
        return this;
    }
    /// <summary>
    /// Sets the information for the specified rule.
    /// </summary>
    /// <param name="name">The name of the rule.</param>
    /// <param name="info">The information of the rule.</param>
    [Releases, Configure]
    public GrammarBuilder AddOption(string name, RuleInfo info) {
        // The options map is created on the first AddOption call.
        if (_grammar.Options == null) {
            _grammar.Options = new ConfigHashMap<string, RuleInfo>(StringUtil.AreEqual, StringUtil.GetHash, 12);
        }
        _grammar.Options.SetValue(name, info);
        return this;
    }

    protected override void ReleaseResources() {
        // The null check and clearing mean _grammar is disposed at most once through this method.
        if (_grammar != null) {
            _grammar.Dispose();
            _grammar = null;
        }
        _rules = null;
        _text = null;
        base.ReleaseResources();
    }

    internal GrammarBuilder(string text) : base(false) {
        _text = text;
        _rules = new KeyBuffer<GrammarSymbol>(new Equality<GrammarSymbol>(Comparers<GrammarSymbol>.Identity), 12);
        _grammar = new Grammar();
    }
}
