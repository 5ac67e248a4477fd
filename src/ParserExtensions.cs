/// <summary>
/// Entry points that run a grammar symbol over input with a ParserContext and turn the outcome into
/// a ParseResult, a syntax tree or an evaluated object. The string and SourceText overloads create
/// a context for one call and dispose it. The context overloads reuse the caller's context and
/// reset it before returning. ToIdentifier is a separate helper that filters text through a rule's
/// character match.
/// </summary>
internal static class ParserExtensions {
    /// <summary>
    /// Tries to parse an input using this rule.
    /// </summary>
    public static ParseResult Parse(this GrammarSymbol @this, string path) {
        return Parse(@this, TokenReader.Create(path));
    }
    /// <summary>
    /// Tries to parse an input using this rule.
    /// </summary>
    public static ParseResult Parse(this GrammarSymbol @this, SourceText input) {
        using (var ctx = new ParserContext()) {
            return Parse(@this, ctx.Reset(@this.ParentGrammar, input));
        }
    }
    /// <summary>
    /// Tries to parse an input using this rule and parser context.
    /// </summary>
    public static ParseResult Parse(this GrammarSymbol @this, ParserContext ctx) {
        ConfigState state;
        // The match must also consume the whole input. A partial match records an EndOfInput
        // expectation at the stopping position under this symbol.
        if (((GrammarRule)@this).Match(ctx, true)) {
            if (ctx.AtEnd) {
                var tree = ctx.CreateTree(@this);
                if (tree != null) {
                    var result1 = new ParseResult(ctx.endOffset, ctx.startOffset, ctx.errorCount, tree, ConfigState.Success);
                    ctx.Reset(null, null);
                    return result1;
                }
            } else {
                ctx.EnterSymbol(@this);
                ctx.AddRecord(ctx.Position, SpecialRules.EndOfInput);
                ctx.ExitSymbol();
            }
        }

        state = ctx.BuildResult();
        // If no record produced a diagnostic, a failure is still reported, expecting this rule at
        // position 0.
        if (state.IsSuccess) {
            var v = ParseDiagnostic.Expected(0, @this.RuleName);
            v.Input = ctx.source;
            state = new ConfigState(ArrayUtil2<Diagnostic2>.FromItem(v));
        }
        var result = new ParseResult(ctx.endOffset, ctx.startOffset, ctx.errorCount, null, state);
        ctx.Reset(null, null);
        return result;
    }

    public static NameSyntax ParseToTree(this GrammarSymbol @this, string path) {
        return ParseToTree(@this, TokenReader.Create(path));
    }
    public static NameSyntax ParseToTree(this GrammarSymbol @this, SourceText input) {
        using (var ctx = new ParserContext()) {
            return ParseToTreeWithContext(@this, ctx.Reset(@this.ParentGrammar, input));
        }
    }
    public static NameSyntax ParseToTreeWithContext(this GrammarSymbol @this, ParserContext ctx) {
        var result = Parse(@this, ctx);
        result.ThrowOnError();
        return result.root;
    }

    public static object ParseToObject(this GrammarSymbol @this, string path) {
        return ParseToObject(@this, TokenReader.Create(path));
    }
    public static object ParseToObject(this GrammarSymbol @this, SourceText input) {
        using (var ctx = new ParserContext()) {
            return ParseToObjectWithContext(@this, ctx.Reset(@this.ParentGrammar, input));
        }
    }
    public static object ParseToObjectWithContext(this GrammarSymbol @this, ParserContext ctx) {
        // source is read first because Parse resets the context, which clears it.
        var t = ctx.source;
        var tree = ParseToTreeWithContext(@this, ctx);
        var props = new ScopedSettings();
        // Evaluation can pick this context up again through ParserContext.FromSettings.
        props.Set("input-parser-context", ctx);
        return tree.Evaluate(t, props);
    }

    public static string ToIdentifier(this GrammarRule @this, string text, char separator = '_', bool trim = true) {
        if (text == null) {
            return "";
        }
        var sb = new CharArrayBuilder(32);
        bool pending = false;
        // Runs of unmatched chars become one separator between kept chars. With a rule matching
        // letters, " a-b " gives "a_b" with trim and "_a_b_" without.
        foreach (char c in text) {
            if (@this.Match(c)) {
                if (pending) {
                    if (!trim || sb.Length > 0) {
                        sb.Append(separator, 1);
                    }
                    pending = false;
                }
                sb.Append(c, 1);
            } else {
                pending = true;
            }
        }
        if (pending && !trim) {
            sb.Append(separator, 1);
        }
        return sb.ToString();
    }
}
