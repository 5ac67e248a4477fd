internal sealed partial class ParserContext : DisposableBase {
    /// <summary>
    /// Token-type, rule and grammar counts, used as radices when AddNode packs ids and when
    /// BuildNodes unpacks them.
    /// </summary>
    private Edge _idSizes;
    /// <summary>
    /// Id tables taken from the bound grammar, together with _rules and _tokenTypes. Ids are
    /// 1-based, and an IndexOf result of 0 is treated as unknown.
    /// </summary>
    private ObjectIndex2<Grammar> _grammars;
    /// <summary>
    /// Nearest entered symbol flagged Add, or the top symbol when none is; records are reported
    /// under it.
    /// </summary>
    private GrammarSymbol _lastVisitedNode;
    /// <summary>
    /// Stack of entered symbols, pushed by EnterSymbol and popped by ExitSymbol.
    /// </summary>
    private Deque<GrammarSymbol> _rulesWithNodes;
    /// <summary>
    /// Nearest TopLevel symbol above _lastVisitedNode; when set, AddRecord reports it as the
    /// expected rule.
    /// </summary>
    private GrammarSymbol _cursor;
    internal SourceText source;
    private int _length;
    /// <summary>
    /// Last valid index, or -1 without input; PeekChar returns '\0' beyond it.
    /// </summary>
    private int _maxPos;
    private int _curPos;
    /// <summary>
    /// Saved cursor positions. Each Save or BeginNode must be matched by one Commit, Restore,
    /// EndNode or CancelNode.
    /// </summary>
    private Deque<int> _posStack;
    /// <summary>
    /// Incremented each time EnterSymbol accepts a symbol that has a node.
    /// </summary>
    internal int errorCount;
    internal long startOffset;
    internal long endOffset;
    /// <summary>
    /// Expectation records for error reports, created on the first AddRecord.
    /// </summary>
    private ArrayList<MemoRecord> _tracks;
    /// <summary>
    /// Flat output stream: 0 opens a node, 1 opens a node that also adopts the preceding sibling,
    /// and 2 closes. Any value of 3 or more is a packed id followed by start and end.
    /// </summary>
    private ArrayList<int> _outs;
    /// <summary>
    /// Indexes in _outs of the open markers, so CancelNode can truncate back to them.
    /// </summary>
    private Deque<int> _stacks;
    /// <summary>
    /// One MemoEntry per rule. Reset creates the set only when the grammar has memoized rules;
    /// after that it is reused and cleared.
    /// </summary>
    private CountSet<GrammarRule, MemoEntry> _memos;
    private ObjectIndex2<GrammarRule> _rules;
    /// <summary>
    /// Cached "#" rule of the current grammar, cleared whenever the entered stack changes.
    /// </summary>
    private GrammarRule _implicitRule;
    private ObjectIndex2<string> _tokenTypes;

    /// <summary>
    /// Whether the reader cursor is at the end of the input.
    /// </summary>
    public bool AtEnd {
        get { return _curPos == _length; }
    }
    /// <summary>
    /// The current reader cursor position.
    /// </summary>
    public int Position {
        get { return _curPos; }
    }
    /// <summary>
    /// The unread input from current reader cursor position.
    /// </summary>
    public int Remaining {
        get { return _length - _curPos; }
    }

    /// <summary>
    /// Saves the reader position and opens a node in the output channel.
    /// </summary>
    public void BeginNode(bool promote = false) {
        Save();
        _stacks.Push(_outs.Count);
        // Every BeginNode must be followed by EndNode or CancelNode, which pop both stacks.
        _outs.Add(promote ? 1 : 0);
    }
    /// <summary>
    /// Saves the reader position.
    /// </summary>
    public void Save() {
        _posStack.Push(_curPos);
    }
    /// <summary>
    /// Closes the current node in the output channel.
    /// </summary>
    public void EndNode() {
        Commit();
        _stacks.Pop();
        // The close marker ends the BuildNodes recursion for this group.
        _outs.Add(2);
    }
    /// <summary>
    /// Drops the saved reader position and the records started since then.
    /// </summary>
    public void Commit() {
        // The saved position is popped even when there are no records.
        int start = _posStack.Pop();
        int end = _curPos;
        int kept, count;
        if (_tracks == null || (count = _tracks.Count) == 0) {
            return;
        }
        kept = 0;
        MemoRecord[] tt = _tracks.Items;
        for (int i = 0; i < count; i++) {
            var t = tt[i];
            // Records that start inside the consumed span [start, _curPos) are dropped, compacting
            // in place. With start 4 and _curPos 9, records at 3, 5 and 9 keep 3 and 9.
            if (t.startIndex < start || t.startIndex >= end) {
                if (i > kept) tt[kept] = t;
                kept++;
            }
        }
        _tracks.RemoveRange(kept, count - kept);
    }
    /// <summary>
    /// Advances the reader position.
    /// </summary>
    /// <param name="offset">The offset in chars.</param>
    public void Advance(int offset = 1) {
        _curPos += offset;
        if (_curPos > _length) _curPos = _length;
    }
    public NameSyntax CreateTree(GrammarSymbol input) {
        var list = new ArrayList<NameSyntax>(256);
        BuildNodes(0, list);
        NameSyntax root;
        // Anything other than exactly one top-level node, including none, is wrapped in a ROOT
        // node spanning the whole input under the given symbol.
        if (list.Count != 1) {
            var n = new NameSyntax(input, input.ParentGrammar, "ROOT", 0, _length, list.Count);
            for (int i = 0; i < list.Count; i++) {
                n.AddChild(list.GetAt(i));
            }
            root = n;
        } else {
            root = list.GetAt(0);
        }
        return root;
    }
    public ConfigState BuildResult() {
        ErrorCollector collector;
        // Records are grouped by start position, then by reporting symbol name, into lists of
        // expected rule texts.
        IDictionaryBase<int, IDictionaryBase<string, IMutableList<string>>> groups = new ConfigHashMap<int, IDictionaryBase<string, IMutableList<string>>>(ArrayUtil.IntEquals, ArrayUtil.IntHash, 12);
        int[] positions;
        if (_tracks != null) {
            for (int i = 0; i < _tracks.Count; i++) {
                MemoRecord record = _tracks.GetAt(i);
                IDictionaryBase<string, IMutableList<string>> bySymbol;
                if ((bySymbol = groups.GetValueOrDefault(record.startIndex, null)) == null) {
                    var created = new ConfigHashMap<string, IMutableList<string>>(StringUtil.AreEqual, StringUtil.GetHash, 12);
                    bySymbol = created;
                    groups.SetValue(record.startIndex, created);
                }
                IMutableList<string> expected;
                if ((expected = bySymbol.GetValueOrDefault(record.symbol.RuleName, null)) == null) {
                    var created = new KeyBuffer<string>(StringUtil.AreEqual, StringUtil.GetHash, 12);
                    expected = created;
                    bySymbol.SetValue(record.symbol.RuleName, created);
                }
                expected.Add(record.rule.ToString());
            }
        }
        collector = new ErrorCollector();
        collector.Add(source);
        positions = groups.FirstKeys.ToArray();
        ArrayUtil2<int>.Sort(positions, ArrayUtil.IntCompare);
        // Starting at the last sorted position means only the furthest position is reported. With
        // records at 3 and 7, only those at 7 become diagnostics; with no records, the loop does
        // not run.
        for (int i = MathUtil.Max(0, positions.Length - 1); i < positions.Length; i++) {
            IDictionaryBase<string, IMutableList<string>> bySymbol = groups.GetValueOrDefault(positions[i], null);
            string[] names = bySymbol.FirstKeys.ToArray();
            ArrayUtil2<string>.Sort(names, StringUtil.Compare);
            // Names and expected rules are sorted, so the diagnostics come out in sorted order.
            foreach (string name in names) {
                string[] expected = bySymbol.GetValueOrDefault(name, null).ToArray();
                ArrayUtil2<string>.Sort(expected, StringUtil.Compare);
                int position = positions[i];
                collector.Add(new ParseDiagnostic(position, position, name, ArrayUtil2<string>.Compact(expected, -1, null)));
            }
        }
        return collector.Result;
    }
    public char PeekChar(int offset = 0) {
        offset += _curPos;
        // offset is relative to the cursor and may be negative; anything outside the input yields
        // '\0'.
        if (offset < 0 || offset > _maxPos) {
            return '\0';
        }
        return source.CharAt(offset);
    }
    public ParserContext Reset(Grammar grammar = null, SourceText input = null) {
        source = input;
        if (grammar == null) {
            _grammars = null;
            _rules = null;
            _tokenTypes = null;
            _idSizes = Edge.Empty;
        } else {
            _grammars = grammar.Dependents;
            _rules = grammar.Expressions;
            _tokenTypes = grammar.Names;
            // The memo set is created only when needed and is then kept across resets.
            if (_memos == null && grammar.MemoizedRules.Length > 0) _memos = new CountSet<GrammarRule, MemoEntry>(64);
            _idSizes = new Edge(_tokenTypes.Count, _rules.Count, _grammars.Count);
        }
        if (input == null) {
            _maxPos = -1;
            _length = 0;
        } else {
            _maxPos = input.Length - 1;
            _length = input.Length;
        }
        // All cursor, stack and record state is cleared, so the context can be reused; Reset(null,
        // null) unbinds it entirely.
        _curPos = 0;
        _lastVisitedNode = null;
        _cursor = null;
        _implicitRule = null;
        endOffset = 0L;
        startOffset = 0L;
        errorCount = 0;
        _posStack.Clear();
        _outs.Clear();
        _stacks.Clear();
        _rulesWithNodes.Clear();
        if (_tracks != null) _tracks.Clear();
        if (_memos != null) _memos.Clear();
        return this;
    }
    /// <summary>
    /// Restores the reader position and drops the output of the current node.
    /// </summary>
    public void CancelNode() {
        // Unlike Commit, this keeps the records in _tracks, so failed branches still contribute
        // expectations to BuildResult.
        Restore();
        int mark = _stacks.Pop();
        // Truncating at mark removes the open marker itself and everything the node produced.
        _outs.RemoveRange(mark, _outs.Count - mark);
    }
    /// <summary>
    /// Restores the saved reader position.
    /// </summary>
    public void Restore() {
        _curPos = _posStack.Pop();
    }
    public MemoEntry GetMemo(GrammarRule n) {
        MemoEntry sw;
        if ((sw = _memos.GetValueOrDefault(n, null)) == null) {
            _memos.SetValue(n, sw = new MemoEntry());
        }
        return sw;
    }
    public bool IsRuleAtEnd() {
        var rule = ImplicitRule;
        // Returns false when there is no "#" rule for the current grammar or that rule does not
        // match.
        if (rule == null || !rule.Match(this, false)) {
            return false;
        }
        return true;
    }
    protected override void ReleaseResources() {
        source = null;
        _posStack = null;
        _outs = null;
        _stacks = null;
        _tracks = null;
        _tokenTypes = null;
        _rules = null;
        _grammars = null;
        _lastVisitedNode = null;
        _cursor = null;
        _rulesWithNodes = null;
        _memos = null;
        _implicitRule = null;
        base.ReleaseResources();
    }
    private GrammarRule ImplicitRule {
        get {
            // Looked up in the grammar of the top entered symbol, and cached until the next
            // EnterSymbol or ExitSymbol.
            if (_implicitRule == null && _rulesWithNodes.Count > 0) {
                _implicitRule = _rulesWithNodes.Peek().ParentGrammar.GetRule("#");
            }
            return _implicitRule;
        }
    }

    [Factory, Configure]
    internal static ParserContext FromSettings(ScopedSettings props) {
        // A context stored under this key, as ParseToObjectWithContext does, is reused via
        // TryAcquire; otherwise a fresh one is made.
        var ctx = props.Find("input-parser-context") as ParserContext;
        if (ctx == null) return new ParserContext();
        return (ParserContext)ctx.TryAcquire();
    }

    internal ParserContext() : base(false) {
        _idSizes = Edge.Empty;
        _posStack = new Deque<int>(16);
        _outs = new ArrayList<int>(4096);
        _stacks = new Deque<int>(64);
        _rulesWithNodes = new Deque<GrammarSymbol>(64);
    }

    internal void AddNode(GrammarRule rule, string tokenType, int start, int end) {
        // An unknown token, rule or grammar is reported and nothing is written. The grammar is
        // that of the top entered symbol.
        var tokenId = _tokenTypes.IndexOf(tokenType, false);
        if (tokenId == 0) { TinmanException.Report("ParserContext.Ast", "Unknown token"); return; }
        var ruleId = _rules.IndexOf(rule, false);
        if (ruleId == 0) { TinmanException.Report("ParserContext.Ast", "Unknown rule"); return; }
        var grammar = _rulesWithNodes.Peek().ParentGrammar;
        var grammarId = _grammars.IndexOf(grammar, false);
        if (grammarId == 0) { TinmanException.Report("ParserContext.Ast", "Unknown grammar"); return; }
        _outs.EnsureCapacity(_outs.Count + 3);
        // Mixed-radix packing offset by 3 to stay clear of the markers. With 5 token types and 4
        // rules, ids tokenId=2, ruleId=3, grammarId=1 give 3+1+2*5 = 14.
        _outs.Add(3 + (tokenId - 1) + ((ruleId - 1) + (grammarId - 1) * _idSizes.RuleCount) * _idSizes.TokenCount);
        _outs.Add(start);
        _outs.Add(end);
    }
    /// <summary>
    /// Each packed record becomes a node adopting outp from st to the end. Marker 0 sets st to the
    /// current count, and marker 1 sets it one lower. For example, with [A] in outp, the stream 1,
    /// B, 2, N gives N with children A and B.
    /// </summary>
    private int BuildNodes(int i, ArrayList<NameSyntax> outp) {
        int st = 0, count = _outs.Count;
        var arr = _outs.Items;
        while (i < count) {
            var type = arr[i++];
            var c = outp.Count;
            switch (type) {
                case 0: st = c; i = BuildNodes(i, outp); break;
                case 1: st = c - 1; i = BuildNodes(i, outp); break;
                case 2: return i;
                default:
                    // Decoding reverses AddNode. With 5 token types and 4 rules, 14 gives 11,
                    // token id 11%5+1 = 2; then 2, rule id 2%4+1 = 3; then 0, grammar id 1.
                    type -= 3;
                    var ttxt = TokenTypeFromId(type % _idSizes.TokenCount + 1);
                    type /= _idSizes.TokenCount;
                    var rule = RuleFromId(type % _idSizes.RuleCount + 1);
                    type /= _idSizes.RuleCount;
                    var grm = GrammarFromId(type % _idSizes.GrammarCount + 1);
                    var pos1 = arr[i++];
                    var pos2 = arr[i++];
                    var node = new NameSyntax(rule, grm, ttxt, pos1, pos2, c - st);
                    for (int k = st; k < c; k++) {
                        node.AddChild(outp.GetAt(k));
                    }
                    // The adopted children are removed from outp and replaced by the new node.
                    outp.RemoveRange(st, c - st);
                    outp.Add(node);
                    break;
            }
        }
        return i;
    }
    private Grammar GrammarFromId(int i) {
        Grammar n;
        if ((n = _grammars.GetItem(i, null)) == null) {
            TinmanException.Report("ParserContext.GrammarFromId", TextBuilder.CreateParser("Unknown grammar ID: #").Format(i, NumberStyle.None));
            return null;
        }
        return n;
    }
    internal bool IsOverflowing() {
        // More than 2500 entered symbols counts as overflowing.
        return _rulesWithNodes.Count > 2500;
    }
    internal void ExitSymbol() {
        var rule = _rulesWithNodes.Pop();
        if (rule.HasNode) {
            GetMemo(rule).Take();
        }
        _implicitRule = null;
        _lastVisitedNode = null;
        _cursor = null;
        // After popping, _lastVisitedNode and _cursor are recomputed from the remaining stack,
        // since the popped symbol may have set either.
        if (_rulesWithNodes.Count == 0) return;
        for (int i = _rulesWithNodes.Count - 1; i >= 0; i--) {
            var yes = _rulesWithNodes.GetAt(i);
            if ((yes.NodeType & RuleType.Add) != 0) {
                _lastVisitedNode = yes;
                break;
            }
        }
        // The search stops at _lastVisitedNode, so _cursor is only ever a TopLevel symbol above
        // it.
        for (int i = _rulesWithNodes.Count - 1; i >= 0; i--) {
            var yes = _rulesWithNodes.GetAt(i);
            if (ReferenceEquals(yes, _lastVisitedNode)) break;
            if ((yes.NodeType & RuleType.TopLevel) != 0) {
                _cursor = yes;
                break;
            }
        }
        // With no Add symbol on the stack, the top symbol is used.
        if (_lastVisitedNode == null) {
            _lastVisitedNode = _rulesWithNodes.GetAt(_rulesWithNodes.Count - 1);
        }
    }
    internal bool EnterSymbol(GrammarSymbol rule) {
        // The symbol is pushed before the memo check, so it stays on the stack when false is
        // returned.
        _rulesWithNodes.Push(rule);
        if (rule.HasNode) {
            // Entering the same rule again at the same position returns false, which stops a
            // circular re-entry.
            if (!GetMemo(rule).Update(_curPos)) {
                return false;
            }
            errorCount++;
        }
        _implicitRule = null;
        var type = rule.NodeType;
        if ((type & RuleType.TopLevel) != 0) {
            _cursor = rule;
        }
        if ((type & RuleType.Add) != 0) {
            _lastVisitedNode = rule;
            // A symbol flagged both TopLevel and Add clears _cursor, which keeps the rule that
            // _cursor lies above _lastVisitedNode.
            if (ReferenceEquals(_cursor, rule)) _cursor = null;
        }
        return true;
    }
    internal void AddRecord(int mapping, GrammarRule cQJ) {
        var r = _rulesWithNodes.Peek();
        // A record is kept only when a TopLevel symbol is active or the rule captures. The
        // expected rule is _cursor if set, else the given rule.
        if (_cursor != null || cQJ.Capture) {
            GrammarRule n;
            if (_cursor == null) n = cQJ; else n = _cursor;
            if (_tracks == null) _tracks = new ArrayList<MemoRecord>(64);
            _tracks.Add(new MemoRecord(mapping, _lastVisitedNode ?? r, n));
        }
    }
    private GrammarRule RuleFromId(int i) {
        GrammarRule n;
        if ((n = _rules.GetItem(i, null)) == null) {
            TinmanException.Report("ParserContext.RuleFromId", TextBuilder.CreateParser("Unknown rule ID: #").Format(i, NumberStyle.None));
            return null;
        }
        return n;
    }
    private string TokenTypeFromId(int i) {
        string n;
        if ((n = _tokenTypes.GetItem(i, null)) == null) {
            TinmanException.Report("ParserContext.TokenTypeFromId", TextBuilder.CreateParser("Unknown token type ID: #").Format(i, NumberStyle.None));
            return null;
        }
        return n;
    }
}
