/*
 * Holds a grammar as a map of named rules and builds it either by hand, as the meta-grammar in
 * BuildMetaGrammar (reached through LazyInstance), or by walking a parsed grammar tree in
 * ConsumeGrammar and ConsumeExpression. ConsumeExpression turns each node Kind into a pattern
 * combinator and records an edge from the current rule to every subrule it names in a directed
 * graph. A name used before its definition gets a placeholder RuleReference, which ConsumeGrammar
 * binds once the definition arrives. After all rules are read, leftover placeholders raise an
 * error, a fixed-point pass marks rules terminal, and clones of the graph are flattened into layer
 * and order arrays. Static helpers escape and unescape characters and quoted literals in the same
 * escape syntax the meta-grammar accepts.
 */
using System;
using C = System.Char;

internal sealed partial class Grammar : DisposableBase
{
    /// <summary>
    /// Reference-keyed index of grammars; the constructor adds the grammar itself, and
    /// ReleaseResources drops it.
    /// </summary>
    internal ObjectIndex2<Grammar> Dependents;
    /// <summary>
    /// Name that StartRule and FindRule(null) look up; ConsumeGrammar sets it to the first rule
    /// defined in the text if it is still null, and BuildMetaGrammar sets it to "grammar".
    /// </summary>
    internal string StartRuleName;
    /// <summary>
    /// Built on first access and then reused: keeps only rules whose expression's FindStart returns
    /// true for that rule, then sorts them by name through CompareRules.
    /// </summary>
    public IReadOnlyList<GrammarSymbol> SortedRules
    {
        get
        {
            if (sortedRules == null)
            {
                sortedRules = new ArrayList<GrammarSymbol>(12);
                foreach (GrammarSymbol rule in Rules.SecondValues)
                {
                    // A fresh buffer is passed for each rule, so no state carries over from one
                    // rule's check to the next.
                    if (rule.Expression.FindStart(rule, new KeyBuffer<GrammarSymbol>(12)))
                    {
                        sortedRules.Add(rule);
                    }
                }
                // The list is final once filtered, so spare capacity is released before sorting
                // and caching.
                sortedRules.TrimExcess();
                ArrayUtil2<GrammarSymbol>.Sort(sortedRules, new Comparison2<GrammarSymbol>(Grammar.CompareRules));
            }
            return sortedRules;
        }
    }
    /// <summary>
    /// Cache behind SortedRules; null means not yet computed, and ReleaseResources resets it.
    /// </summary>
    private ArrayList<GrammarSymbol> sortedRules;
    /// <summary>
    /// Reference-keyed set filled by LinkRules through each rule's CollectNames, together with
    /// Names.
    /// </summary>
    internal ObjectIndex2<GrammarRule> Expressions;
    /// <summary>
    /// Output of CollectLayers at the end of ConsumeGrammar: rule names grouped into batches, with
    /// a null entry after each batch.
    /// </summary>
    private string[] symbolLayers;
    /// <summary>
    /// Output of CollectOrder at the end of ConsumeGrammar: rule names in one flat sequence with no
    /// separators.
    /// </summary>
    private string[] symbolOrder;
    /// <summary>
    /// Rules keyed by ordinal name; PutRule refuses a second entry under the same name.
    /// </summary>
    internal IDictionaryBase<string, GrammarSymbol> RuleMap;
    public IPairCollection<string, GrammarSymbol> Rules
    {
        get
        {
            return RuleMap;
        }
    }
    internal ObjectIndex2<string> Names;
    /// <summary>
    /// Creators keyed by syntax node Kind; CreatePsi throws when this is null or has no entry for
    /// the node's Kind.
    /// </summary>
    internal IDictionaryBase<string, GrammarAction> PsiCreators;
    /// <summary>
    /// Shared meta-grammar, produced once through CreateInstance, which builds and seals it.
    /// </summary>
    internal static readonly SingletonBase<Grammar> LazyInstance = new FactorySingleton<Grammar>(new FactoryMethod<Grammar>(CreateInstance));
    [Configure]
    [Factory]
    public static GrammarBuilder CreateRef(string name)
    {
        return new GrammarBuilder(name);
    }
    [Configure]
    [Factory]
    public static GrammarBuilder CreateRef(int a)
    {
        // Turns the integer into a name with UnlockString and then behaves as the string overload.
        return Grammar.CreateRef(LicenceDomain.Instance.UnlockString(a));
    }
    public GrammarSymbol StartRule()
    {
        // Returns null when no rule is stored under StartRuleName.
        return RuleMap.GetValueOrDefault(this.StartRuleName, null);
    }
    public GrammarSymbol GetRule(string name)
    {
        // FindRule treats a null name as a request for the start rule, so GetRule(null) returns
        // the start rule or throws.
        GrammarSymbol thingie = this.FindRule(name);
        if (thingie == null)
        {
            throw ExpressionHelper.RequireRule("Grammar.GetRule", name);
        }
        return thingie;
    }
    public GrammarSymbol FindRule(string name)
    {
        if (name == null)
        {
            return RuleMap.GetValueOrDefault(this.StartRuleName, null);
        }
        return RuleMap.GetValueOrDefault(name, null);
    }
    /// <summary>
    /// Unbinds only the RuleReference entries whose Owner is this grammar, so references belonging
    /// to another grammar stay bound; then drops every collection before the base class releases
    /// its own resources.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (this.RuleMap != null)
        {
            foreach (GrammarSymbol rule in this.RuleMap.SecondValues)
            {
                RuleReference rulef = rule as RuleReference;
                if (rulef != null && rulef.Owner == this)
                {
                    rulef.Bind(null, GrammarRuleFlags.None);
                }
            }
            this.RuleMap = null;
        }
        this.Dependents = null;
        this.sortedRules = null;
        this.Expressions = null;
        this.symbolLayers = null;
        this.symbolOrder = null;
        this.Names = null;
        this.PsiCreators = null;
        this.StartRuleName = null;
        base.ReleaseResources();
    }
    internal Grammar() : 
            base(false)
    {
        // Grammars and expressions are compared by reference, not by value.
        this.Dependents = new ObjectIndex2<Grammar>(new Equality<Grammar>(Comparers<Grammar>.ByReference), new Selector<Grammar>(Comparers<Grammar>.ByReference));
        this.Expressions = new ObjectIndex2<GrammarRule>(new Equality<GrammarRule>(Comparers<GrammarRule>.ByReference), new Selector<GrammarRule>(Comparers<GrammarRule>.ByReference));
        // Rule names and Names use ordinal comparison and hashing, so lookups are case-sensitive.
        this.RuleMap = new ConfigHashMap<string, GrammarSymbol>(StringUtil.EqualsOrdinal, StringUtil.HashOrdinal, 12);
        this.Names = new ObjectIndex2<string>(StringUtil.EqualsOrdinal, StringUtil.HashOrdinal);
        // A grammar is always among its own dependents.
        this.Dependents.Add(this, true);
    }
    /// <summary>
    /// Drains the graph into batches: every cycle first, then every root batch, with a single leaf
    /// batch placed between the cycles and the roots; each batch is sorted ordinally and followed
    /// by a null separator, and the graph is disposed at the end.
    /// </summary>
    private static string[] CollectLayers([Borrowed] DirectedGraph<string> graph)
    {
        ArrayList<string> list = new ArrayList<string>(12);
        while (graph.Cycles.Length > 0)
        {
            string[] items;
            // Each TakeCycle removes one cycle, so the loop ends once no cycles remain.
            ArrayUtil2<string>.Sort(items = graph.TakeCycle(null), StringUtil.CompareOrdinal);
            foreach (string item in items)
            {
                list.Add(item);
            }
            list.Add(null);
        }
        // Marks where the cycle section ends; root and leaf batches are all inserted at this
        // index.
        int fi = list.Length;
        while (graph.Roots.Length > 0)
        {
            string[] items;
            // Because each root batch is inserted at the same index, later batches end up before
            // earlier ones: roots {a,b} then {c} give [cycles..., c, null, a, b, null].
            ArrayUtil2<string>.Sort(items = graph.TakeRoots(null), StringUtil.CompareOrdinal);
            list.Insert(fi, null);
            // Inserting back to front at one index leaves the batch in its sorted order.
            for (int i = items.Length - 1; i >= 0; i--)
            {
                list.Insert(fi, items[i]);
            }
        }
        // Leaves are taken in a single call, not in a loop, and inserted at the same index, so
        // they land ahead of every root batch.
        if (graph.Leaves.Length > 0)
        {
            string[] items;
            ArrayUtil2<string>.Sort(items = graph.TakeLeaves((Comparison2<string>)null), StringUtil.CompareOrdinal);
            list.Insert(fi, null);
            for (int i = items.Length - 1; i >= 0; i--)
            {
                list.Insert(fi, items[i]);
            }
        }
        // The graph is disposed here, so callers pass a clone, as ConsumeGrammar does.
        graph.Dispose();
        return list.ToArray();
    }
    /// <summary>
    /// Appends every root batch in the order removed, then repeatedly takes leaves with
    /// CompareScopes handed to TakeLeaves; each batch is sorted ordinally, and the graph is
    /// disposed at the end.
    /// </summary>
    private static string[] CollectOrder([Borrowed] DirectedGraph<string> graph)
    {
        IIndexedList<string> list = new ArrayList<string>(12);
        while (graph.Roots.Length > 0)
        {
            string[] items = graph.TakeRoots(null);
            ArrayUtil2<string>.Sort(items, StringUtil.CompareOrdinal);
            foreach (string item in items)
            {
                list.Add(item);
            }
        }
        Comparison2<GraphNode<string>> f = new Comparison2<GraphNode<string>>(Grammar.CompareScopes);
        while (graph.Leaves.Length > 0)
        {
            string[] items = graph.TakeLeaves(f);
            ArrayUtil2<string>.Sort(items, StringUtil.CompareOrdinal);
            foreach (string item in items)
            {
                list.Add(item);
            }
        }
        graph.Dispose();
        return list.ToArray();
    }
    /// <summary>
    /// Maps a character to the escape text that UnescapeChar and UnquoteCharLiteral read back:
    /// backslash, CR, LF, tab and NUL always; the quote and the brackets only when their flag is
    /// set; printable ASCII is returned unchanged as a one-character string, so '\n' gives "\\n"
    /// and 'a' gives "a".
    /// </summary>
    [HotPath]
    internal static string EscapeChar(C ch, bool escapeQuote, bool escapeBrackets)
    {
        switch (ch)
        {
        case '\\' : return "\\" + "\\";
        case '\'' : if (escapeQuote) return "\\" + "'";
            break;
        case '\r' : return "\\" + "r";
        case '\n' : return "\\" + "n";
        case '\t' : return "\\" + "t";
        case '\0' : return "\\" + "0";
        case '[' : if (escapeBrackets) return "\\" + "[";
            break;
        case ']' : if (escapeBrackets) return "\\" + "]";
            break;
        default:
            // Space through tilde is printable ASCII; everything outside that range becomes a \x
            // escape.
            if (ch < ' ' || ch > '~')
            {
                // Values up to 0xFF go through the sbyte overload of ToHex, larger ones through
                // the short overload.
                return "\\" + "x" + (ch <= 0xFF ? StringUtil.ToHex((sbyte)ch) : StringUtil.ToHex((short)ch));
            }
            break;
        }
        return TextBuilder.RepeatChar(ch, 1);
    }
    [Configure]
    private static Grammar CreateInstance()
    {
        Grammar result = new Grammar();
        result.BuildMetaGrammar();
        // The grammar is sealed only after all meta-grammar rules are in place.
        result.Seal();
        return result;
    }
    /// <summary>
    /// Orders graph nodes by incoming minus outgoing edge count, ascending, with ties broken by
    /// name: a node with 1 in and 3 out scores -2 and sorts before one with 2 in and 0 out, which
    /// scores 2.
    /// </summary>
    private static int CompareScopes(GraphNode<string> a, GraphNode<string> b)
    {
        int ultimateA = a.Incoming.Length - a.Outgoing.Length;
        int ultimateB = b.Incoming.Length - b.Outgoing.Length;
        if (ultimateA < ultimateB)
        {
            return -1;
        }
        if (ultimateA > ultimateB)
        {
            return 1;
        }
        return StringUtil.Compare(a.Value, b.Value);
    }
    private static int CompareRules(GrammarSymbol a, GrammarSymbol b)
    {
        return StringUtil.Compare(a.Name, b.Name);
    }
    /// <summary>
    /// Two-character escapes must match exactly; "\x" is followed by hex digits read from index 2,
    /// four bits per digit, so "\x41" gives 4*16+1 = 65, 'A'; any other single character is
    /// returned as is, and longer unrecognized text gives '\0'.
    /// </summary>
    [HotPath]
    internal static C UnescapeChar(string text)
    {
        {
            if (text.Equals("\\" + "\\"))
            {
                return '\\';
            }
            if (text.Equals("\\" + "'"))
            {
                return '\'';
            }
            if (text.Equals("\\" + "r"))
            {
                return '\r';
            }
            if (text.Equals("\\" + "n"))
            {
                return '\n';
            }
            if (text.Equals("\\" + "t"))
            {
                return '\t';
            }
            if (text.Equals("\\" + "0"))
            {
                return '\0';
            }
            if (text.Equals("\\" + "["))
            {
                return '[';
            }
            if (text.Equals("\\" + "]"))
            {
                return ']';
            }
            if (text.StartsWith("\\" + "x"))
            {
                int t = 0;
                // There is no limit on the digit count, and a non-hex character still shifts the
                // total without adding to it.
                for (int i = 2; i < text.Length; i++)
                {
                    t <<= 4;
                    char c = text[i];
                    if (c >= 'a' && c <= 'f')
                    {
                        t += 10 + c - 'a';
                    }
                    else if (c >= 'A' && c <= 'F')
                    {
                        t += 10 + c - 'A';
                    }
                    else if (c >= '0' && c <= '9')
                    {
                        t += c - '0';
                    }
                }
                return (C)t;
            }
            if (text.Length != 1)
            {
                return '\0';
            }
            return text[0];
        }
    }
    /// <summary>
    /// Reads one char from a CHAR_ONE-style node: with a child, the child's text is an escape
    /// sequence passed to UnescapeChar; without one, the node text is the quoted character, so
    /// index 1 is the char between the quotes.
    /// </summary>
    [HotPath]
    private static C ReadChar(TokenReader context, NameSyntax cstTerminal)
    {
        {
            if (cstTerminal.Children.Length > 0)
            {
                return Grammar.UnescapeChar(cstTerminal.Children.GetAt(0).GetText(context));
            }
            return cstTerminal.GetText(context)[1];
        }
    }
    [HotPath]
    private static int ParseNumber(string text)
    {
        {
            // The parsed integer value is cast to int.
            return (int)NumberParser.Create(text).ParseIntegerValue(NumberStyle.Default);
        }
    }
    /// <summary>
    /// Strips the surrounding single quotes and resolves escapes; returns null for null, for text
    /// shorter than two chars, for text not bounded by quotes, or when a backslash is the last char
    /// before the closing quote.
    /// </summary>
    [HotPath]
    internal static string UnquoteCharLiteral(string literal)
    {
        {
            if ((literal == null) || (literal.Length < 2))
            {
                return null;
            }
            if ((literal[0] != '\'') || (literal[literal.Length - 1] != '\''))
            {
                return null;
            }
            // The literal without its quotes is always long enough, because each escape yields one
            // char from two or more.
            C[] r = new char[literal.Length - 2];
            int rl = 0;
            for (int i = 1; i < literal.Length - 1; i++)
            {
                C c = literal[i];
                if (c == '\\')
                {
                    // A backslash directly before the closing quote leaves nothing to escape.
                    if (++i >= literal.Length - 1)
                    {
                        return null;
                    }
                    C d = literal[i];
                    switch (d)
                    {
                    case '\\' : c = '\\';
                        break;
                    case '\'' : c = '\'';
                        break;
                    case 'r' : c = '\r';
                        break;
                    case 'n' : c = '\n';
                        break;
                    case 't' : c = '\t';
                        break;
                    case '0' : c = '\0';
                        break;
                    case '[' : c = '[';
                        break;
                    case ']' : c = ']';
                        break;
                    // \x takes up to four hex digits and stops at the first non-hex char:
                    // "'\x41z'" reads 4 and 1, stops at z, and yields "Az".
                    case 'x':
                        int g = 0;
                        int l = 4;
                        // Requires at least one char between the x and the closing quote, so
                        // "'\x'" yields null.
                        if (i >= literal.Length - 2)
                        {
                            return null;
                        }
                        while ((i < literal.Length - 1) && (l-- > 0))
                        {
                            g <<= 4;
                            C f = literal[++i];
                            if (f >= 'a' && f <= 'f')
                            {
                                g += 10 + f - 'a';
                            }
                            else if (f >= 'A' && f <= 'F')
                            {
                                g += 10 + f - 'A';
                            }
                            else if (f >= '0' && f <= '9')
                            {
                                g += f - '0';
                            }
                            else
                            {
                                // Undoes the shift made for the rejected char, and steps back so
                                // the for loop's increment revisits it as ordinary text.
                                g >>= 4;
                                --i;
                                break;
                            }
                        }
                        c = (C)g;
                        break;
                    // An unknown escape keeps the char after the backslash, so "\q" yields q.
                    default:
                        c = literal[i];
                        break;
                    }
                }
                r[rl++] = c;
            }
            return StringUtil.NewString(r, 0, rl);
        }
    }
    /// <summary>
    /// Recursively turns one node of the parsed grammar tree into a rule, dispatching on its Kind;
    /// ruleName is the rule being defined, used as the source of every subrule edge added to
    /// symbolTable, and an unknown Kind throws.
    /// </summary>
    [Configure]
    private GrammarRule ConsumeExpression(TokenReader context, NameSyntax cstRule, string ruleName, IDictionaryBase<string, RuleReference> implicitRules, DirectedGraph<string> symbolTable)
    {
        string t = cstRule.Kind;
        if (t == "CHAR_ONE")
        {
            C c = Grammar.ReadChar(context, cstRule);
            return PatternNode.CharRange(c, c);
        }
        IReadOnlyList<NameSyntax> es = cstRule.Children;
        if (t == "CHAR_SET" || t == "CHAR_SET_INV")
        {
            // The chars are collected with char equality and hashing before the class node is
            // built.
            IMutableList<C> chars = new KeyBuffer<C>(ArrayUtil.CharEquals, ArrayUtil.CharHash, es.Length);
            for (int i = 0; i < es.Length; i++)
            {
                C c = Grammar.UnescapeChar(es.GetAt(i).GetText(context));
                chars.Add(c);
            }
            GrammarRule r;
            // A non-inverted set with a single char becomes a plain Char node instead of a class;
            // an inverted set always goes through CharClass and then Lookahead, the same wrapping
            // EXPR_NOT applies.
            if (chars.Length == 1 && t == "CHAR_SET")
            {
                r = PatternNode.Char(chars.First());
            }
            else
            {
                r = PatternNode.CharClass(chars);
            }
            if (t == "CHAR_SET_INV")
            {
                r = r.Lookahead();
            }
            return r;
        }
        else
        {
            if (t == "CHAR_RANGE")
            {
                C c0 = Grammar.ReadChar(context, es.GetAt(0));
                C c1 = Grammar.ReadChar(context, es.GetAt(1));
                // Endpoints must ascend; equal endpoints form a one-char range, and 'z'..'a'
                // throws.
                if (c0 <= c1)
                {
                    return PatternNode.CharRange(c0, c1);
                }
                throw new ParseFailure(cstRule.Span, "Bad character range!", false).WithContext("Grammar.ConsumeAstExpr", context);
            }
            if (t == "EXPR_NOT")
            {
                return this.ConsumeExpression(context, es.GetAt(0), ruleName, implicitRules, symbolTable).Lookahead();
            }
            if (t == "EXPR_TOKEN")
            {
                // The true argument here and the false in the NOCASE branch are the only
                // difference between the two token kinds; the NOCASE node reads its quoted literal
                // from Head.
                return PatternNode.Text(Grammar.UnquoteCharLiteral(cstRule.GetText(context)), true);
            }
            if (t == "EXPR_TOKEN_NOCASE")
            {
                return PatternNode.Text(Grammar.UnquoteCharLiteral(cstRule.Head.GetText(context)), false);
            }
            // The edge is recorded whether or not the subrule exists yet; a missing name gets one
            // placeholder, stored in RuleMap and in implicitRules, so later uses of the same name
            // find it in RuleMap and reuse it.
            if (t == "EXPR_SUBRULE")
            {
                string s = cstRule.GetText(context);
                symbolTable.AddEdge(ruleName, s);
                GrammarSymbol r = RuleMap.GetValueOrDefault(s, null);
                if (r != null)
                {
                    return r;
                }
                else
                {
                    RuleReference rr0 = PatternNode.Reference(s, this);
                    this.PutRule(rr0);
                    implicitRules.SetValue(s, rr0);
                    return rr0;
                }
            }
            if (t == "EXPR_TRIM_LEFT")
            {
                return this.ConsumeExpression(context, es.GetAt(0), ruleName, implicitRules, symbolTable).Untagged();
            }
            if (t == "EXPR_TRIM_RIGHT")
            {
                return this.ConsumeExpression(context, es.GetAt(0), ruleName, implicitRules, symbolTable).Ignored();
            }
            if (t == "EXPR_BRACE")
            {
                return this.ConsumeExpression(context, es.GetAt(0), ruleName, implicitRules, symbolTable);
            }
            if (t == "EXPR_REPEAT")
            {
                GrammarRule inner = this.ConsumeExpression(context, es.GetAt(0), ruleName, implicitRules, symbolTable);
                NameSyntax sel = es.GetAt(1);
                if (sel.Kind == "MIN_MAX")
                {
                    int mn = Grammar.ParseNumber(sel.Children.GetAt(0).GetText(context));
                    // "[3]" repeats exactly 3 times, with min and max both 3; "[2..5]" repeats 2
                    // to 5 times.
                    int mx = sel.Children.Length > 1 ? Grammar.ParseNumber(sel.Children.GetAt(1).GetText(context)) : mn;
                    return inner.Repeat(mn, mx);
                }
                else
                {
                    if (sel.Kind == "ONE_OR_MORE")
                    {
                        return inner.OneOrMore();
                    }
                    else
                    {
                        if (sel.Kind == "ZERO_OR_MORE")
                        {
                            return inner.ZeroOrMore();
                        }
                        else
                        {
                            if (sel.Kind == "ZERO_OR_ONE")
                            {
                                return inner.Optional();
                            }
                            else
                            {
                                throw ParseFailure.UnexpectedNode(sel, null).WithContext("Grammar.ConsumeAstExpr", context);
                            }
                        }
                    }
                }
            }
            if (t == "EXPR_SEQUENCE")
            {
                // Children fold from the left, so a b c becomes (a.Sequence(b)).Sequence(c);
                // choices fold the same way with Or.
                GrammarRule r0 = this.ConsumeExpression(context, es.GetAt(0), ruleName, implicitRules, symbolTable);
                for (int i = 1; i < es.Length; i++)
                {
                    r0 = r0.Sequence(this.ConsumeExpression(context, es.GetAt(i), ruleName, implicitRules, symbolTable), false);
                }
                return r0;
            }
            if (t == "EXPR_CHOICE")
            {
                GrammarRule r0 = this.ConsumeExpression(context, es.GetAt(0), ruleName, implicitRules, symbolTable);
                for (int i = 1; i < es.Length; i++)
                {
                    r0 = r0.Or(this.ConsumeExpression(context, es.GetAt(i), ruleName, implicitRules, symbolTable), false);
                }
                return r0;
            }
            // Two children (name and expression) only name the expression; four children add an
            // IF_LEFT or IF_RIGHT selector and a second expression, combined under the name with
            // UnionWith or SuffixWith.
            if (t == "EXPR_AST")
            {
                string n = es.GetAt(0).GetText(context);
                GrammarRule x = this.ConsumeExpression(context, es.GetAt(1), ruleName, implicitRules, symbolTable);
                if (es.Length == 2)
                {
                    return x.Named(n);
                }
                else
                {
                    NameSyntax sel = es.GetAt(2);
                    GrammarRule inner = this.ConsumeExpression(context, es.GetAt(3), ruleName, implicitRules, symbolTable);
                    if (sel.Kind == "IF_LEFT")
                    {
                        return x.UnionWith(inner, n);
                    }
                    else
                    {
                        if (sel.Kind == "IF_RIGHT")
                        {
                            return x.SuffixWith(inner, n);
                        }
                        else
                        {
                            throw ParseFailure.UnexpectedNode(sel, null).WithContext("Grammar.ConsumeAstExpr", context);
                        }
                    }
                }
            }
            if (t == "EXPR_LIST")
            {
                GrammarRule head = this.ConsumeExpression(context, es.GetAt(0), ruleName, implicitRules, symbolTable);
                GrammarRule term = this.ConsumeExpression(context, es.GetAt(1), ruleName, implicitRules, symbolTable);
                // The first child is repeated until the second matches.
                return head.RepeatUntil(term);
            }
            if (t == "CHAR_EOF")
            {
                return EndOfInputNode.Instance;
            }
            if (t == "EXPR_EXCEPT")
            {
                GrammarRule rule0 = this.ConsumeExpression(context, es.GetAt(0), ruleName, implicitRules, symbolTable);
                GrammarRule except = this.ConsumeExpression(context, es.GetAt(1), ruleName, implicitRules, symbolTable);
                return rule0.ExceptWith(except);
            }
            if (t == "EXPR_PEEK_YES" || t == "EXPR_PEEK_NO")
            {
                // Both peek forms wrap their inner rule with Greedy, true for EXPR_PEEK_YES and
                // false for EXPR_PEEK_NO.
                return this.ConsumeExpression(context, es.GetAt(0), ruleName, implicitRules, symbolTable).Greedy(t == "EXPR_PEEK_YES");
            }
            throw ParseFailure.UnexpectedNode(cstRule, null).WithContext("Grammar.ConsumeAstExpr", context);
        }
    }
    /// <summary>
    /// Reads a GRAMMAR node whose children are RULE nodes, each optionally wrapped in RULE_FLAGS,
    /// and defines one rule per child in text order; the first rule becomes the start rule, and
    /// afterwards terminal flags and the layer and order arrays are derived from symbolTable.
    /// </summary>
    internal void ConsumeGrammar(TokenReader context, NameSyntax cstGrammar, DirectedGraph<string> symbolTable)
    {
        {
            if (cstGrammar.Kind != "GRAMMAR")
            {
                throw ParseFailure.UnexpectedNode(cstGrammar, "GRAMMAR").WithContext("Grammar.ConsumeAstGrammar", context);
            }
            // Names used before their definition, mapped to their placeholders until a definition
            // binds them.
            IDictionaryBase<string, RuleReference> implicitRules = new ConfigHashMap<string, RuleReference>(StringUtil.EqualsOrdinal, StringUtil.HashOrdinal, 12);
            for (int r = 0; r < cstGrammar.Children.Length; r++)
            {
                NameSyntax cstRule = cstGrammar.Children.GetAt(r);
                GrammarRuleFlags flags = GrammarRuleFlags.None;
                if (cstRule.Kind == "RULE_FLAGS")
                {
                    string g = cstRule.Head.GetText(context);
                    // "!" marks the rule Atomic and "?" marks it Transparent; the wrapped RULE
                    // node is its Tail.
                    if (g == "!")
                    {
                        flags |= GrammarRuleFlags.Atomic;
                    }
                    if (g == "?")
                    {
                        flags |= GrammarRuleFlags.Transparent;
                    }
                    cstRule = cstRule.Tail;
                }
                if (cstRule.Kind != "RULE")
                {
                    throw ParseFailure.UnexpectedNode(cstRule, "RULE").WithContext("Grammar.ConsumeAstGrammar", context);
                }
                // A RULE must have exactly a name and an expression.
                if (cstRule.Children.Length != 2)
                {
                    throw ParseFailure.InvalidNode(cstRule, null).WithContext("Grammar.ConsumeAstGrammar", context);
                }
                string ruleName = cstRule.Head.GetText(context);
                GrammarRule ruleDef = this.ConsumeExpression(context, cstRule.Tail, ruleName, implicitRules, symbolTable);
                // A self-referencing rule also ends up here: its own name was missing from RuleMap
                // while its body was read, so a placeholder exists and is bound to the body.
                RuleReference implicitRule = implicitRules.GetValueOrDefault(ruleName, null);
                if (implicitRule != null)
                {
                    implicitRule.Bind(ruleDef, flags);
                    implicitRules.Remove(ruleName, null);
                    if (this.StartRuleName == null)
                    {
                        this.StartRuleName = ruleName;
                    }
                }
                else
                {
                    // A name defined twice reaches this branch the second time and PutRule throws,
                    // since the name is already in RuleMap.
                    GrammarSymbol rule = ruleDef.CreateReference(ruleName, flags, this);
                    if (this.StartRuleName == null)
                    {
                        this.StartRuleName = rule.Name;
                    }
                    this.PutRule(rule);
                }
            }
            // Every placeholder still unbound is reported under its name in a single exception.
            if (implicitRules.Length > 0)
            {
                ErrorCollector patie = new ErrorCollector();
                foreach (string key in implicitRules.FirstKeys)
                {
                    patie.Add(key, ConfigMessageFactory.UnresolvedRule(), null);
                }
                throw patie.State.ToException("Grammar.ConsumeAstGrammar", "Unresolved rule(s)");
            }
            bool modified;
            // Repeats until a pass changes nothing: a rule other than the start rule and "#" that
            // is not yet Terminal becomes Terminal once none of its outgoing edges reaches a
            // non-terminal rule, so terminal status spreads upward, for example from digit to
            // number; rules that refer to each other in a cycle never qualify.
            do 
            {
                modified = false;
                foreach (GrammarSymbol rule in this.RuleMap.SecondValues)
                {
                    GraphNode<string> scope = symbolTable.GetNode(rule.Name);
                    if (scope.Value != this.StartRuleName && scope.Value != "#")
                    {
                        // The cast requires this entry to be a NamedRule; any other type throws
                        // InvalidCastException.
                        NamedRule rulef = (NamedRule)RuleMap.GetValueOrDefault(scope.Value, null);
                        if ((rulef.Flags & GrammarRuleFlags.Terminal) == 0)
                        {
                            IReadOnlyList<GraphEdge<string>> children = scope.Outgoing;
                            bool hasRef = false;
                            for (int i = 0; i < children.Length; i++)
                            {
                                GraphNode<string> s = children.GetAt(i).To;
                                GrammarSymbol subRule = RuleMap.GetValueOrDefault(s.Value, null);
                                if ((subRule.RuleFlags & GrammarRuleFlags.Terminal) == 0)
                                {
                                    hasRef = true;
                                    break;
                                }
                            }
                            if (!hasRef)
                            {
                                rulef.Flags |= GrammarRuleFlags.Terminal;
                                modified = true;
                            }
                        }
                    }
                }
            } while (modified);
            // Both collectors dispose the graph they receive, so each gets its own clone and
            // symbolTable stays intact.
            this.symbolLayers = Grammar.CollectLayers(symbolTable.Clone());
            this.symbolOrder = Grammar.CollectOrder(symbolTable.Clone());
        }
    }
    /// <summary>
    /// Wraps the rule as a named reference, registers it, and returns the reference so later rules
    /// refer to it by name.
    /// </summary>
    [Configure]
    private GrammarRule DefineRule(string name, GrammarRule rule, GrammarRuleFlags flags = GrammarRuleFlags.None)
    {
        GrammarSymbol r = rule.CreateReference(name, flags, this);
        this.PutRule(r);
        return r;
    }
    /// <summary>
    /// Hand-builds the grammar that parses grammar text; the names given with Named here (CHAR_ONE,
    /// EXPR_SEQUENCE, RULE, GRAMMAR and the rest) are the Kind strings ConsumeExpression and
    /// ConsumeGrammar dispatch on.
    /// </summary>
    private void BuildMetaGrammar()
    {
        GrammarRule squote = PatternNode.Char('\'');
        GrammarRule dotdot = PatternNode.Text("..", true);
        GrammarRule obrackt = PatternNode.Char('[');
        GrammarRule cbrackt = PatternNode.Char(']');
        GrammarRule bualt = PatternNode.Char('#');
        // Letters include underscore and hyphen, so names such as rule-name are valid identifiers.
        GrammarRule u = this.DefineRule("letter", PatternNode.CharRange('a', 'z').Or(PatternNode.CharRange('A', 'Z').Or(PatternNode.CharClassFromString("_-"), false), false), GrammarRuleFlags.None);
        GrammarRule decdigit = this.DefineRule("digit", PatternNode.CharRange('0', '9'), GrammarRuleFlags.None);
        GrammarRule hexdigit = this.DefineRule("hexdigit", decdigit.Or(PatternNode.CharRange('a', 'f'), false).Or(PatternNode.CharRange('A', 'F'), false), GrammarRuleFlags.None);
        GrammarRule rulesnd = PatternNode.Char('\\');
        GrammarRule oparen = PatternNode.Char('(');
        GrammarRule cparen = PatternNode.Char(')');
        GrammarRule semicolon = PatternNode.Char(';');
        // Accepts the same escapes UnquoteCharLiteral decodes, with x followed by one to four hex
        // digits.
        GrammarRule char0 = PatternNode.CharClassFromString("\\'rnt0[]").Or(PatternNode.Char('x').Sequence(hexdigit.Repeat(1, 4), false), false);
        GrammarRule esc = this.DefineRule("char-esc", rulesnd.Sequence(char0, false).Named("CHAR_ESC"), GrammarRuleFlags.None);
        GrammarRule number = this.DefineRule("number", decdigit.OneOrMore().Named("NUMBER"), GrammarRuleFlags.None);
        GrammarRule ident = this.DefineRule("identifier", u.Sequence(u.Or(decdigit, false).ZeroOrMore(), false), GrammarRuleFlags.None);
        // Created before its body exists so it can be used below; it is bound and stored later in
        // this method.
        RuleReference rphi = PatternNode.Reference("rule-char", this);
        GrammarRule esa = esc.Or(PatternNode.Literal("'\\"), false);
        GrammarRule char1 = this.DefineRule("char-one", PatternNode.Surround(esa, squote).Named("CHAR_ONE"), GrammarRuleFlags.None);
        GrammarRule char1r = this.DefineRule("char-range", char1.SuffixWith(dotdot.Tagged().Sequence(char1, false), "CHAR_RANGE"), GrammarRuleFlags.None);
        // A normal set is written [...] and an inverted set with the brackets reversed, ]...[.
        GrammarRule charset = this.DefineRule("char-set", PatternNode.Between(esc.Or(PatternNode.Literal("]\\").Named("CHAR_ONE"), false).OneOrMore(), obrackt, cbrackt).Named("CHAR_SET"), GrammarRuleFlags.None).Or(this.DefineRule("char-set-inv", PatternNode.Between(esc.Or(PatternNode.Literal("[\\").Named("CHAR_ONE"), false).OneOrMore(), cbrackt, obrackt).Named("CHAR_SET_INV"), GrammarRuleFlags.None), false);
        GrammarRule eof = this.DefineRule("char-eof", PatternNode.Text("<eof>", false).Named("CHAR_EOF"), GrammarRuleFlags.None);
        rphi.Bind(char1r.Or(charset, false).Or(eof, false), GrammarRuleFlags.None);
        this.PutRule(rphi);
        // Recursive reference to a full expression, used inside braces, peeks and AST forms before
        // rule-list exists; bound to rule-list later in this method.
        RuleReference rtoken = PatternNode.Reference("rule", this);
        GrammarRule sname = this.DefineRule("rule-token", PatternNode.Text("@", true).UnionWith(PatternNode.Surround(esa.ZeroOrMore(), squote).Named("EXPR_TOKEN"), "EXPR_TOKEN_NOCASE"), GrammarRuleFlags.None);
        // Matches {NAME:expr}, optionally followed by <! or !> and a second expression, the forms
        // EXPR_AST handling expects.
        GrammarRule rast = this.DefineRule("rule-ast", PatternNode.Char('{').Ignored().Sequence(ident.Named("NAME"), false).Sequence(PatternNode.Char(':').Tagged(), false).Sequence(rtoken, false).Sequence(PatternNode.Text("<!", true).Named("IF_LEFT").Or(PatternNode.Text("!>", true).Named("IF_RIGHT"), false).Tagged().Sequence(rtoken, false).Optional(), false).Sequence(PatternNode.Char('}').Untagged(), false).Named("EXPR_AST"), GrammarRuleFlags.None);
        GrammarRule label2 = this.DefineRule("rule-primary", rphi.Or(sname, false).Or(this.DefineRule("rule-name", ident.Named("EXPR_SUBRULE"), GrammarRuleFlags.None), false).Or(this.DefineRule("rule-brace", PatternNode.Between(rtoken.Tagged(), oparen, cparen).Named("EXPR_BRACE"), GrammarRuleFlags.None), false).Or(rast, false).Or(this.DefineRule("rule-peek-yes", PatternNode.SurroundChars(rtoken.Tagged(), '<', '>').Named("EXPR_PEEK_YES"), GrammarRuleFlags.None), false).Or(this.DefineRule("rule-peek-no", PatternNode.SurroundChars(rtoken.Tagged(), '>', '<').Named("EXPR_PEEK_NO"), GrammarRuleFlags.None), false), GrammarRuleFlags.None);
        // Each DefineRule from here to rule-list wraps the previous one, so binding tightens from
        // ~ and \ through repeat suffixes, #, sequence and | down to .., and "a b | c" is a choice
        // whose first branch is a sequence.
        GrammarRule label1 = this.DefineRule("rule-not", PatternNode.Char('~').UnionWith(label2, "EXPR_NOT"), GrammarRuleFlags.None);
        GrammarRule label0 = this.DefineRule("rule-except", label1.SuffixWith(PatternNode.Char('\\').Tagged().Sequence(label1, false), "EXPR_EXCEPT"), GrammarRuleFlags.None);
        // The repeat suffixes: ?, *, + or a bracketed count [n] or [n..m], the forms the
        // EXPR_REPEAT branch reads.
        GrammarRule repfix = PatternNode.Char('?').Named("ZERO_OR_ONE").Or(PatternNode.Char('*').Named("ZERO_OR_MORE"), false).Or(PatternNode.Char('+').Named("ONE_OR_MORE"), false).Or(PatternNode.Between(number.Tagged().Sequence(dotdot.Sequence(number.Tagged(), false).Optional(), false), obrackt, cbrackt).Named("MIN_MAX"), false);
        GrammarRule label0_3 = this.DefineRule("rule-repeat", label0.SuffixWith(repfix.Untagged(), "EXPR_REPEAT"), GrammarRuleFlags.None);
        GrammarRule label0_2 = this.DefineRule("rule-trim", bualt.Ignored().UnionWith(label0_3.SuffixWith(bualt.Untagged(), "EXPR_TRIM_RIGHT"), "EXPR_TRIM_LEFT"), GrammarRuleFlags.None);
        GrammarRule label0_1 = this.DefineRule("rule-sequence", label0_2.SuffixWith(label0_2.Untagged().OneOrMore(), "EXPR_SEQUENCE"), GrammarRuleFlags.None);
        GrammarRule label0_ = this.DefineRule("rule-choice", label0_1.SuffixWith(PatternNode.Char('|').Tagged().Sequence(label0_1, false).OneOrMore(), "EXPR_CHOICE"), GrammarRuleFlags.None);
        GrammarRule expr = this.DefineRule("rule-list", label0_.SuffixWith(dotdot.Untagged().Sequence(label0_.Untagged(), false), "EXPR_LIST"), GrammarRuleFlags.None);
        rtoken.Bind(expr, GrammarRuleFlags.None);
        this.PutRule(rtoken);
        // An optional ! or ? flag wraps NAME := expr ; in RULE_FLAGS, the wrapper ConsumeGrammar
        // unwraps.
        GrammarRule label1_ = this.DefineRule("decl-rule", PatternNode.CharClassFromString("!?").Named("RULE_FLAG").Ignored().UnionWith(ident.Named("NAME").Sequence(PatternNode.Text(":=", true).Tagged(), false).Sequence(rtoken, false).Sequence(semicolon.Untagged(), false).Named("RULE"), "RULE_FLAGS"), GrammarRuleFlags.None);
        // A # := expr ; declaration produces a RULE node whose name part is named SKIP.
        GrammarRule decl = this.DefineRule("decl-skip", bualt.Named("SKIP").Sequence(PatternNode.Text(":=", true).Tagged(), false).Sequence(rtoken, false).Sequence(semicolon.Untagged(), false).Named("RULE"), GrammarRuleFlags.None);
        this.StartRuleName = "grammar";
        // The start rule matches one or more declarations as a GRAMMAR node, the root Kind that
        // ConsumeGrammar checks.
        this.PutRule(decl.Or(label1_, false).Untagged().OneOrMore().Ignored().Named("GRAMMAR").CreateReference(this.StartRuleName, GrammarRuleFlags.None, this));
    }
    /// <summary>
    /// Calls the creator registered for the node's Kind; the first call within a settings scope
    /// sets psi-nodes-outmost and counts as outermost, so nested calls made by creators see the
    /// flag and skip freezing; only the outermost call freezes its ConfigNode result, while every
    /// ConfigNode result gets the node's span.
    /// </summary>
    internal object CreatePsi(SourceText source, NameSyntax node, ScopedSettings settings)
    {
        bool outmost;
        if (!settings.IsTrue("psi-nodes-outmost"))
        {
            settings.SetBool("psi-nodes-outmost", true);
            outmost = true;
        }
        else
        {
            outmost = false;
        }
        GrammarAction grammarPsiNode;
        if (this.PsiCreators == null || (grammarPsiNode = PsiCreators.GetValueOrDefault(node.Kind, null)) == null)
        {
            throw ParseFailure.InvalidNode(node).WithContext("Grammar.CreatePsi", source);
        }
        object r = grammarPsiNode(source, node, settings);
        ConfigNode rf = r as ConfigNode;
        if (rf != null)
        {
            rf.SetSpan(node.Span);
            if (outmost)
            {
                rf.Freeze();
            }
        }
        if (outmost)
        {
            settings.Declare("psi-nodes-outmost");
        }
        return r;
    }
    /// <summary>
    /// Each rule's expression adds its expressions and names into Expressions and Names.
    /// </summary>
    internal void LinkRules()
    {
        foreach (GrammarSymbol rule in this.RuleMap.SecondValues)
        {
            rule.Expression.CollectNames(this.Expressions, this.Names);
        }
    }
    /// <summary>
    /// Each name can be stored only once; because EXPR_SUBRULE placeholders already occupy their
    /// names, ConsumeGrammar binds them instead of storing the definition again.
    /// </summary>
    private void PutRule(GrammarSymbol rule)
    {
        if (this.RuleMap.ContainsKey(rule.Name))
        {
            throw ExpressionHelper.RequireNewRule("Grammar.PutGrammarRule", rule.Name);
        }
        this.RuleMap.SetValue(rule.Name, rule);
    }
}
