internal static partial class ChildrenCheck<T> where T:ConfigNode{
   /// <summary>
   /// True when every element is null or reports IsValid, and a null or empty list also gives true.
   /// The &amp;= does not short-circuit, so IsValid runs on each element even after one has failed.
   /// This matters for nodes whose IsValid caches its result or runs hooks.
   /// </summary>
   public static bool AllValid(IReadOnlyList<T> elements)
   {
      bool ret = true;
      if(elements != null)
      {
         for(int i = 0; i < elements.Length; i++)
         {
            ret &= ExpressionHelper.IsNullOrEmpty(elements.GetAt(i));
         }
      }
      return ret;
   }
   /// <summary>
   /// Same rule as the list overload, for arrays: a null or empty array gives true, and every
   /// element is checked even after a failure.
   /// </summary>
   public static bool AllValid(T[] elements)
   {
      bool ret = true;
      if(elements != null)
      {
         foreach(T x in elements)
         {
            ret &= ExpressionHelper.IsNullOrEmpty(x);
         }
      }
      return ret;
   }
   /// <summary>
   /// Same rule for any sequence, which is enumerated once in full.
   /// </summary>
   public static bool AllValid(System.Collections.Generic.IEnumerable<T> elements)
   {
      bool ret = true;
      if(elements != null)
      {
         foreach(T x in elements)
         {
            ret &= ExpressionHelper.IsNullOrEmpty(x);
         }
      }
      return ret;
   }
}

internal abstract partial class PatternNode:GrammarRule, System.IEquatable<GrammarRule>{
   /// <summary>
   /// Cached result of Analyze. It only counts once analyzed is set, and that happens only for a
   /// non-cyclic result.
   /// </summary>
   private RuleAnalysis analysis;
   private bool analyzed;

   public abstract Precedence Precedence{get;}
   public abstract bool Equals(GrammarRule other);
   protected abstract bool TryMatch(ParserContext context);
   protected abstract void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None);

   public virtual bool CanMatchEmpty => false;
   public virtual bool IsEndMarker => false;

   /// <summary>
   /// Sequences two rules while tolerating null: a null side yields the other side, and two nulls
   /// yield null. FirstSet implementations fold child first sets through this, so null acts as the
   /// empty element.
   /// </summary>
   [Factory]
   public static GrammarRule Join(GrammarRule a, GrammarRule b)
   {
      if(a == null)
         return b;
      if(b == null)
         return a;
      return a.Sequence(b, false);
   }

   public static RuleReference Reference(string name, Grammar grammar = null)
      => new RuleReferenceNode(null, name, grammar, GrammarRuleFlags.None);

   public static GrammarRule Literal(string chars)
      => new CharSetNode(ToCharSet(chars, null), false, false);

   public static GrammarRule CharClassFromString(string chars)
      => new CharClassNode(ToCharSet(chars, null), false, false);

   public static GrammarRule CharClass(ISequence<char> chars)
      => new CharClassNode(chars, false, false);

   public static GrammarRule CharRange(char first, char last)
      => new CharRangeNode(first, last);

   /// <summary>
   /// Adds each character of chars to set, or to a new KeyBuffer sized to chars.Length when set is
   /// null. It returns whichever list was filled, so callers can gather several strings into one
   /// set.
   /// </summary>
   public static IMutableList<char> ToCharSet(string chars, IMutableList<char> set)
   {
      IMutableList<char> ret = set ?? new KeyBuffer<char>(ArrayUtil.CharHasher, ArrayUtil.CharComparer, chars.Length);
      foreach(char c in chars)
         ret.Add(c);
      return ret;
   }

   public static GrammarRule Text(string text, bool caseSensitive = true)
      => new TextRuleNode(text, caseSensitive);

   public static GrammarRule Char(char c)
      => new CharRangeNode(c, c);

   /// <summary>
   /// Builds open, inner, close in that order; for example '(' and ')' around a rule R give the
   /// sequence '(' R ')'.
   /// </summary>
   public static GrammarRule SurroundChars(GrammarRule inner, char open, char close)
      => Char(open).Sequence(inner, false).Sequence(Char(close), false);

   /// <summary>
   /// Uses the same outer rule as both opener and closer.
   /// </summary>
   public static GrammarRule Surround(GrammarRule inner, GrammarRule outer)
      => Between(inner, outer, outer);

   public static GrammarRule Between(GrammarRule inner, GrammarRule open, GrammarRule close)
      => open.Sequence(inner, false).Sequence(close, false);

   /// <summary>
   /// When next is a RepeatNode or SequenceNode, the work passes to next with prepend inverted, so
   /// next decides how to merge while the order stays this then next (or next then this when
   /// prepend is set). Otherwise a new two-element SequenceNode is built. For example
   /// a.Sequence(seq[b, c]) becomes seq.Sequence(a, true), which SequenceNode turns into [a, b, c].
   /// </summary>
   public virtual GrammarRule Sequence(GrammarRule next, bool prepend = false)
   {
      if(next is RepeatNode || next is SequenceNode)
         return next.Sequence(this, !prepend);

      if(prepend)
         return new SequenceNode(ArrayUtil2<GrammarRule>.Concat(next, this));
      return new SequenceNode(ArrayUtil2<GrammarRule>.Concat(this, next));
   }

   public virtual GrammarRule Named(string name)
      => new NamedPatternNode(this, name);

   public virtual GrammarRule UnionWith(GrammarRule predicate, string name)
      => new UnionNode(this, predicate, name);

   public virtual GrammarRule SuffixWith(GrammarRule predicate, string name)
      => new DifferenceNode(this, predicate, name);

   [Hook]
   public virtual bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
      => false;

   [Hook]
   public virtual void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names)
   {
   }

   public virtual void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
   {
   }

   [Hook]
   public RuleAnalysis Analyze(IMutableList<GrammarRule> breadcrumb)
   {
      // Later calls return the cached analysis whatever breadcrumb they pass.
      if(analyzed)
         return analysis;
      // The breadcrumb holds the rules being analyzed on the current descent. Meeting this rule
      // again there means the grammar refers back to itself, which is reported as Cyclic instead
      // of recursing without end.
      if(breadcrumb.Contains(this))
         return RuleAnalysis.Cyclic;

      // Push before computing and pop afterwards so only the current descent path is tracked, and
      // siblings that share this rule are not taken for cycles.
      breadcrumb.Add(this);
      RuleAnalysis ret = ComputeAnalysis(breadcrumb);
      breadcrumb.Remove(this);

      // A cyclic result is returned but not cached, so the rule is analyzed again when reached
      // through another path.
      if(ret.IsCyclic)
         return RuleAnalysis.Cyclic;

      analysis = ret;
      analyzed = true;
      return ret;
   }

   public GrammarRule ExceptWith(GrammarRule excluded)
      => new ExceptNode(this, excluded);

   public GrammarRule RepeatUntil(GrammarRule separator)
      => new RepeatUntilNode(this, separator);

   /// <summary>
   /// Repeat(1, 1) returns this unchanged instead of wrapping it; every other range, including
   /// OneOrMore, ZeroOrMore and Optional below, builds a RepeatNode.
   /// </summary>
   public virtual GrammarRule Repeat(int min, int max)
   {
      if(min == 1 && max == 1)
         return this;
      return new RepeatNode(this, min, max);
   }

   public virtual bool StartsWith(char c) => false;

   /// <summary>
   /// Wraps TryMatch with bookkeeping shared by all patterns. It bumps endOffset for end markers
   /// and startOffset otherwise, records an expected entry at the start position on failure, and
   /// runs AfterMatch whether or not the match succeeded.
   /// </summary>
   public virtual bool Match(ParserContext context, bool allowEmpty = true)
   {
      int start = context.Position;
      if(IsEndMarker)
         context.endOffset++;
      else
         context.startOffset++;

      bool matched = TryMatch(context);
      if(matched)
      {
         // A match that leaves the context overflowing becomes a failure, reported as expecting
         // the text "_" at the start position.
         if(context.IsOverflowing())
         {
            context.ReportExpected(start, Text("_", true));
            matched = false;
         }
      }
      else
      {
         context.ReportExpected(start, this);
      }

      AfterMatch(context);

      // With allowEmpty false, a success that consumed nothing counts as failure; RepeatUntilNode
      // relies on this so that each round advances. The position needs no reset here because it
      // still equals start.
      if(!allowEmpty && matched && context.Position == start)
         return false;
      return matched;
   }

   public GrammarSymbol CreateReference(string name, GrammarRuleFlags flags, Grammar grammar = null)
      => new RuleReferenceNode(this, name, grammar, flags);

   public virtual GrammarRule Lookahead()
      => new LookaheadNode(this);

   public GrammarRule OneOrMore()
      => Repeat(1, int.MaxValue);

   /// <summary>
   /// An equal alternative collapses to this. A ChoiceNode on the other side is asked to take this
   /// in with prepend inverted, which keeps the order. Otherwise a two-element ChoiceNode is built,
   /// with other first when prepend is set.
   /// </summary>
   public virtual GrammarRule Or(GrammarRule other, bool prepend = false)
   {
      if(other.Equals(this))
         return this;
      if(other is ChoiceNode choice)
         return choice.Or(this, !prepend);

      if(prepend)
         return new ChoiceNode(ArrayUtil2<GrammarRule>.Concat(other, this));
      return new ChoiceNode(ArrayUtil2<GrammarRule>.Concat(this, other));
   }

   public virtual GrammarRule Greedy(bool greedy)
      => new GreedyNode(this, greedy);

   /// <summary>
   /// Null means no first set; Join skips nulls, so parents combine children without special cases.
   /// </summary>
   public virtual GrammarRule FirstSet() => null;

   /// <summary>
   /// Adds parentheses when the precedence demanded by the caller ranks above this node's own, and
   /// writes the inside with Precedence.None so no further brackets appear at its top level. For
   /// example a SequenceNode written where a higher-ranking precedence is demanded appears as (a
   /// b).
   /// </summary>
   public virtual void WriteWithPrecedence(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
   {
      if(precedence > Precedence)
      {
         s.Append('(', 1);
         WriteTo(s, flags, Precedence.None);
         s.Append(')', 1);
         return;
      }
      WriteTo(s, flags, precedence);
   }

   /// <summary>
   /// Renders with no format flags and Precedence.None as the outer demand, so names are shown.
   /// </summary>
   public override string ToString()
   {
      var sb = new CharArrayBuilder(32);
      WriteWithPrecedence(sb, FormatFlags.None, Precedence.None);
      return sb.ToString();
   }

   public virtual GrammarRule Tagged()
      => new TaggedNode(this);

   public virtual GrammarRule Untagged()
      => new UntaggedNode(this);

   public virtual GrammarRule Ignored()
      => new IgnoredNode(this);

   public GrammarRule ZeroOrMore()
      => Repeat(0, int.MaxValue);

   public GrammarRule Optional()
      => Repeat(0, 1);

   protected PatternNode()
   {
      // analyzed stays false until Analyze stores a non-cyclic result.
      analysis = RuleAnalysis.None;
   }

   protected virtual RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
      => RuleAnalysis.None;

   /// <summary>
   /// Runs after every TryMatch, successful or not, and before the allowEmpty check in Match.
   /// </summary>
   protected virtual void AfterMatch(ParserContext context)
   {
   }
}

/// <summary>
/// Matches its children one after another as one unit; its Sequence override flattens nested
/// sequences into one array.
/// </summary>
internal sealed class SequenceNode:PatternNode{
   private readonly GrammarRule[] contents;

   /// <summary>
   /// True only if every child can match empty; a sequence with no children counts as matching
   /// empty.
   /// </summary>
   public override bool CanMatchEmpty
   {
      get{
         foreach(var i in contents)
         {
            if(!i.MatchesEmpty)
               return false;
         }
         return true;
      }
   }

   public override Precedence Precedence => Precedence.Sequence;

   /// <summary>
   /// Flattens: two sequences concatenate their arrays, and a single rule is added at the front or
   /// the back. For example [a, b].Sequence(c, true) gives [c, a, b].
   /// </summary>
   public override GrammarRule Sequence(GrammarRule next, bool prepend = false)
   {
      if(next is SequenceNode other)
      {
         if(prepend)
            return new SequenceNode(ArrayUtil2<GrammarRule>.Concat(other.contents, contents));
         return new SequenceNode(ArrayUtil2<GrammarRule>.Concat(contents, other.contents));
      }
      if(prepend)
         return new SequenceNode(ArrayUtil2<GrammarRule>.Concat(next, contents));
      return new SequenceNode(ArrayUtil2<GrammarRule>.Concat(contents, next));
   }

   /// <summary>
   /// Searches only the children that can start a match: each is searched in order, and the walk
   /// stops after the first child that cannot match empty. For [x?, y, z] with x? matching empty,
   /// x? and y are searched but z is not.
   /// </summary>
   public override bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
   {
      foreach(var i in contents)
      {
         if(i.FindStart(symbol, breadcrumb))
            return true;
         if(!i.MatchesEmpty)
            break;
      }
      return false;
   }

   public override void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names)
   {
      foreach(var i in contents)
      {
         i.CollectNames(rules, names);
      }
   }

   /// <summary>
   /// Children are asked with deep set to true, whatever value was passed in.
   /// </summary>
   public override void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
   {
      foreach(var i in contents)
      {
         i.CollectTerminals(terminals, true);
      }
   }

   public override bool Equals(GrammarRule other)
   {
      if(object.ReferenceEquals(other, this)) return true;
      if(!(other is SequenceNode x)) return false;
      // Equal when both hold equal children in the same order.
      return EqualityHelper<GrammarRule>.SequenceEqual(contents, x.contents);
   }

   /// <summary>
   /// Only the first child is consulted.
   /// </summary>
   public override bool StartsWith(char c) => contents[0].StartsWith(c);

   /// <summary>
   /// Folds every child's first set left to right through Join, skipping nulls; if no child has
   /// one, the result is null.
   /// </summary>
   public override GrammarRule FirstSet()
   {
      GrammarRule ret = null;
      foreach(var i in contents)
      {
         ret = Join(ret, i.FirstSet());
      }
      return ret;
   }

   /// <summary>
   /// The Begin, Commit and Rollback calls make the sequence all-or-nothing: if a later child
   /// fails, progress made by earlier children is undone. Children may match empty here.
   /// </summary>
   protected override bool TryMatch(ParserContext context)
   {
      context.Begin(false);
      foreach(var i in contents)
      {
         if(!i.Match(context, true))
         {
            context.Rollback();
            return false;
         }
      }
      context.Commit();
      return true;
   }

   /// <summary>
   /// Folds child analyses with Combine, starting from None, in child order. All children share the
   /// breadcrumb, so a cycle through any child shows up.
   /// </summary>
   protected override RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
   {
      RuleAnalysis ret = RuleAnalysis.None;
      foreach(var i in contents)
      {
         ret = ret.Combine(i.Analyze(breadcrumb));
      }
      return ret;
   }

   /// <summary>
   /// Separates children with one space and writes each at Sequence precedence, so a child that
   /// ranks below it gets brackets.
   /// </summary>
   protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
   {
      for(int i = 0; i < contents.Length; ++i)
      {
         if(i > 0)
            s.Append(' ', 1);
         contents[i].WriteWithPrecedence(s, flags, Precedence);
      }
   }

   /// <summary>
   /// The array is kept as given, not copied, so it must not be changed afterwards.
   /// </summary>
   internal SequenceNode(GrammarRule[] contents){
      this.contents = contents;
   }
}

/// <summary>
/// Wraps a rule and records a capture under a name whenever the inner rule matches.
/// </summary>
internal sealed class NamedPatternNode:PatternNode{
   private readonly GrammarRule base_instance;
   private readonly string name;

   public override bool CanMatchEmpty => base_instance.MatchesEmpty;

   public override Precedence Precedence => Precedence.Atom;

   public override bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
      => base_instance.FindStart(symbol, breadcrumb);

   /// <summary>
   /// Registers inner names first and then this node and its name, so nested names come before the
   /// enclosing one.
   /// </summary>
   public override void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names)
   {
      base_instance.CollectNames(rules, names);
      rules.Add(this, true);
      names.Add(this.name, true);
   }

   public override void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
   {
      base_instance.CollectTerminals(terminals, true);
   }

   public override bool Equals(GrammarRule other)
   {
      if(object.ReferenceEquals(other, this)) return true;
      if(!(other is NamedPatternNode x)) return false;
      return this.base_instance.Equals(x.base_instance)
         && this.name == x.name;
   }

   public override bool StartsWith(char c) => base_instance.StartsWith(c);

   /// <summary>
   /// Describes the first set as the name text, a tagged '{', the inner first set and an untagged
   /// '}'. With no inner first set it is just the name text. For name "id" and inner first set F
   /// this gives "id" { F }.
   /// </summary>
   public override GrammarRule FirstSet()
   {
      GrammarRule inner = base_instance.FirstSet();
      if(inner != null)
      {
         return Text(name, true)
            .Sequence(Char('{').Tagged(), false)
            .Sequence(inner, false)
            .Sequence(Char('}').Untagged(), false);
      }
      return Text(name, true);
   }

   /// <summary>
   /// Without OmitNames it goes through the base check against Atom precedence and writes { name :
   /// inner }. With OmitNames the wrapper disappears and the inner rule is written against the
   /// caller's precedence, so any brackets depend on the inner rule.
   /// </summary>
   public override void WriteWithPrecedence(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
   {
      if((flags & FormatFlags.OmitNames) == 0)
      {
         base.WriteWithPrecedence(s, flags, precedence);
         return;
      }
      base_instance.WriteWithPrecedence(s, flags, precedence);
   }

   /// <summary>
   /// The capture spans from the position before the inner match to the position after it, and is
   /// added only after the transaction commits. On failure the transaction is rolled back and
   /// nothing is captured.
   /// </summary>
   protected override bool TryMatch(ParserContext context)
   {
      int start = context.Position;
      context.Begin(false);
      if(base_instance.Match(context, true))
      {
         context.Commit();
         context.AddCapture(this, name, start, context.Position);
         return true;
      }
      context.Rollback();
      return false;
   }

   /// <summary>
   /// Adds the Capture marker to the inner analysis.
   /// </summary>
   protected override RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
      => base_instance.Analyze(breadcrumb).Merge(RuleAnalysis.Capture);

   protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
   {
      s.Append("{ ");
      s.Append(this.name);
      s.Append(" : ");
      base_instance.WriteWithPrecedence(s, flags, Precedence.None);
      s.Append(" }");
   }

   internal NamedPatternNode(GrammarRule inst, string name)
   {
      this.base_instance = inst;
      this.name = name;
   }
}

/// <summary>
/// Matches base followed by predicate and records a capture, or, when base fails, matches predicate
/// alone with no capture.
/// </summary>
internal sealed class UnionNode:PatternNode{
   private readonly GrammarRule base_instance;
   private readonly GrammarRule predicate;
   private readonly string name;

   public override bool CanMatchEmpty => base_instance.MatchesEmpty || predicate.MatchesEmpty;

   public override Precedence Precedence => Precedence.Atom;

   /// <summary>
   /// A symbol can start this node from either side, which matches the two ways TryMatch can
   /// succeed.
   /// </summary>
   public override bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
      => base_instance.FindStart(symbol, breadcrumb) || predicate.FindStart(symbol, breadcrumb);

   public override void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names)
   {
      base_instance.CollectNames(rules, names);
      predicate.CollectNames(rules, names);
      rules.Add(this, true);
      names.Add(this.name, true);
   }

   public override void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
   {
      base_instance.CollectTerminals(terminals, true);
      predicate.CollectTerminals(terminals, true);
   }

   public override bool Equals(GrammarRule other)
   {
      if(object.ReferenceEquals(other, this)) return true;
      if(!(other is UnionNode x)) return false;
      return this.base_instance.Equals(x.base_instance)
         && this.predicate.Equals(x.predicate)
         && this.name == x.name;
   }

   /// <summary>
   /// Either side can begin a match, so either one starting with c is enough.
   /// </summary>
   public override bool StartsWith(char c)
   {
      if(base_instance.StartsWith(c))
         return true;
      return predicate.StartsWith(c);
   }

   /// <summary>
   /// With no first set on either side, the result is an optional name text. Otherwise the joined
   /// first sets are wrapped as name { ... }. If predicate has a first set, the result is that
   /// first set or the block; otherwise the block is optional. For base F and predicate P this
   /// gives P | name { F P }.
   /// </summary>
   public override GrammarRule FirstSet()
   {
      GrammarRule first = base_instance.FirstSet();
      GrammarRule second = predicate.FirstSet();
      GrammarRule joined = Join(first, second);
      if(joined == null)
         return Text(name, true).Optional();

      joined = Text(name, true)
         .Sequence(Char('{').Tagged(), false)
         .Sequence(joined, false)
         .Sequence(Char('}').Untagged(), false);
      if(second == null)
         return joined.Optional();
      return second.Or(joined, false);
   }

   /// <summary>
   /// Path one: base then predicate inside one transaction; if predicate fails after base matched,
   /// the whole attempt, base included, is rolled back and the node fails without trying predicate
   /// alone. Path two: base fails, the transaction is committed, and predicate is matched from
   /// there with no capture.
   /// </summary>
   protected override bool TryMatch(ParserContext context)
   {
      int start = context.Position;
      context.Begin(false);
      if(base_instance.Match(context, true))
      {
         if(predicate.Match(context, true))
         {
            context.Commit();
            context.AddCapture(this, name, start, context.Position);
            return true;
         }
         context.Rollback();
         return false;
      }
      context.Commit();
      return predicate.Match(context, true);
   }

   protected override RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
   {
      // Predicate's analysis is computed once and used twice: combined after base's for the first
      // path, then merged with predicate's own for the second path.
      RuleAnalysis ret = predicate.Analyze(breadcrumb);
      return ret.Merge(base_instance.Analyze(breadcrumb).Combine(ret));
   }

   /// <summary>
   /// With OmitNames it writes base &lt;! predicate, bracketed when the caller demands any
   /// precedence above None, and passes the caller's precedence to both sides. Otherwise it writes
   /// the named form { name : base &lt;! predicate }.
   /// </summary>
   protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
   {
      if((flags & FormatFlags.OmitNames) != 0)
      {
         bool paren = precedence > Precedence.None;
         if(paren)
            s.Append("(");
         base_instance.WriteWithPrecedence(s, flags, precedence);
         s.Append(" <! ");
         predicate.WriteWithPrecedence(s, flags, precedence);
         if(paren)
            s.Append(")");
         return;
      }
      s.Append("{ ");
      s.Append(this.name);
      s.Append(" : ");
      base_instance.WriteWithPrecedence(s, flags, Precedence.None);
      s.Append(" <! ");
      predicate.WriteWithPrecedence(s, flags, Precedence.None);
      s.Append(" }");
   }

   internal UnionNode([Borrowed] GrammarRule inst, [Borrowed] GrammarRule predicate_inst,
         string name)
   {
      this.base_instance = inst;
      this.predicate = predicate_inst;
      this.name = name;
   }
}

/// <summary>
/// Matches base followed by an optional predicate; a capture is recorded only when predicate also
/// matched.
/// </summary>
internal sealed class DifferenceNode:PatternNode{
   private readonly GrammarRule base_instance;
   private readonly GrammarRule predicate;
   private readonly string name;

   public override bool CanMatchEmpty => base_instance.MatchesEmpty || predicate.MatchesEmpty;

   public override Precedence Precedence => Precedence.Atom;

   public override bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
      => base_instance.FindStart(symbol, breadcrumb) || predicate.FindStart(symbol, breadcrumb);

   public override void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names)
   {
      base_instance.CollectNames(rules, names);
      predicate.CollectNames(rules, names);
      rules.Add(this, true);
      names.Add(this.name, true);
   }

   public override void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
   {
      base_instance.CollectTerminals(terminals, true);
      predicate.CollectTerminals(terminals, true);
   }

   public override bool Equals(GrammarRule other)
   {
      if(object.ReferenceEquals(other, this)) return true;
      if(!(other is DifferenceNode x)) return false;
      return this.base_instance.Equals(x.base_instance)
         && this.predicate.Equals(x.predicate)
         && this.name == x.name;
   }

   /// <summary>
   /// True only when base can start with c and predicate cannot.
   /// </summary>
   public override bool StartsWith(char c)
   {
      if(!base_instance.StartsWith(c))
         return false;
      return !predicate.StartsWith(c);
   }

   /// <summary>
   /// Same shape as UnionNode.FirstSet, except the alternative is base's first set: the result is F
   /// | name { ... }, and the block is optional when base has none.
   /// </summary>
   public override GrammarRule FirstSet()
   {
      GrammarRule first = base_instance.FirstSet();
      GrammarRule second = predicate.FirstSet();
      GrammarRule joined = Join(first, second);
      if(joined == null)
         return Text(name, true).Optional();

      joined = Text(name, true)
         .Sequence(Char('{').Tagged(), false)
         .Sequence(joined, false)
         .Sequence(Char('}').Untagged(), false);
      if(first == null)
         return joined.Optional();
      return first.Or(joined, false);
   }

   /// <summary>
   /// No transaction surrounds base, so a base failure is returned as is. After base, predicate is
   /// tried in its own transaction. If predicate fails, only its progress is rolled back and the
   /// node still succeeds with no capture. If it matches, the capture spans base and predicate. For
   /// base "a" and predicate "b", input "ab" captures "ab" while "ac" matches "a" alone.
   /// </summary>
   protected override bool TryMatch(ParserContext context)
   {
      int start = context.Position;
      if(base_instance.Match(context, true))
      {
         context.Begin(true);
         if(!predicate.Match(context, true))
         {
            context.Rollback();
            return true;
         }
         context.Commit();
         context.AddCapture(this, name, start, context.Position);
         return true;
      }
      return false;
   }

   protected override RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
   {
      // Base's analysis is computed once and merged with predicate's analysis combined after it.
      RuleAnalysis ret = base_instance.Analyze(breadcrumb);
      return ret.Merge(predicate.Analyze(breadcrumb).Combine(ret));
   }

   /// <summary>
   /// Same layout as UnionNode.WriteTo, with the !&gt; operator.
   /// </summary>
   protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
   {
      if((flags & FormatFlags.OmitNames) != 0)
      {
         bool paren = precedence > Precedence.None;
         if(paren)
            s.Append("(");
         base_instance.WriteWithPrecedence(s, flags, precedence);
         s.Append(" !> ");
         predicate.WriteWithPrecedence(s, flags, precedence);
         if(paren)
            s.Append(")");
         return;
      }
      s.Append("{ ");
      s.Append(this.name);
      s.Append(" : ");
      base_instance.WriteWithPrecedence(s, flags, Precedence.None);
      s.Append(" !> ");
      predicate.WriteWithPrecedence(s, flags, Precedence.None);
      s.Append(" }");
   }

   internal DifferenceNode(GrammarRule inst, GrammarRule predicate_inst,
         string name)
   {
      this.base_instance = inst;
      this.predicate = predicate_inst;
      this.name = name;
   }
}

/// <summary>
/// Zero-width rule that succeeds only when the context is at the end; IsEndMarker makes Match count
/// it in endOffset.
/// </summary>
internal sealed class EndOfInputNode:PatternNode{
   public override bool IsEndMarker => true;

   public override Precedence Precedence => Precedence.Atom;

   /// <summary>
   /// Any two instances are equal, and the private constructor leaves Instance as the only one.
   /// </summary>
   public override bool Equals(GrammarRule other) => object.ReferenceEquals(other, this) || other is EndOfInputNode;

   /// <summary>
   /// Checks AtEnd without consuming input.
   /// </summary>
   protected override bool TryMatch(ParserContext context) => context.AtEnd;

   protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
   {
      s.Append("<EOF>");
   }

   private EndOfInputNode(){}

   internal static readonly GrammarRule Instance = new EndOfInputNode();
}

/// <summary>
/// Matches rule only where excluded does not match at the same position.
/// </summary>
internal sealed class ExceptNode:PatternNode{
   private readonly GrammarRule excluded;
   private readonly GrammarRule rule;

   public override bool CanMatchEmpty => rule.MatchesEmpty;

   public override Precedence Precedence => Precedence.Except;

   /// <summary>
   /// Searches excluded as well as rule.
   /// </summary>
   public override bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
      => excluded.FindStart(symbol, breadcrumb) || rule.FindStart(symbol, breadcrumb);

   public override void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names)
   {
      excluded.CollectNames(rules, names);
      rule.CollectNames(rules, names);
   }

   public override void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
   {
      rule.CollectTerminals(terminals, true);
      excluded.CollectTerminals(terminals, true);
   }

   public override bool Equals(GrammarRule other)
   {
      if(object.ReferenceEquals(other, this)) return true;
      if(!(other is ExceptNode x)) return false;
      return this.excluded.Equals(x.excluded)
         && this.rule.Equals(x.rule);
   }

   public override GrammarRule FirstSet() => rule.FirstSet();

   /// <summary>
   /// excluded is only a probe: its progress is rolled back whether it matched or not, and rule
   /// then starts from the original position. If excluded matches, the node fails without trying
   /// rule.
   /// </summary>
   protected override bool TryMatch(ParserContext context)
   {
      context.Begin(false);
      if(excluded.Match(context, true))
      {
         context.Rollback();
         return false;
      }
      context.Rollback();
      return rule.Match(context, true);
   }

   /// <summary>
   /// Only rule's analysis counts, since any input excluded consumes is always rolled back.
   /// </summary>
   protected override RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
      => rule.Analyze(breadcrumb);

   /// <summary>
   /// Writes rule \ excluded, with each side at Except precedence.
   /// </summary>
   protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
   {
      rule.WriteWithPrecedence(s, flags, Precedence);
      s.Append(" \\ ");
      excluded.WriteWithPrecedence(s, flags, Precedence);
   }

   internal ExceptNode(GrammarRule rule, GrammarRule excluded)
   {
      this.rule = rule;
      this.excluded = excluded;
   }
}

/// <summary>
/// Matches one item, then any number of separator-and-item pairs.
/// </summary>
internal sealed class RepeatUntilNode:PatternNode{
   private readonly GrammarRule separator;
   private readonly GrammarRule item;

   public override Precedence Precedence => Precedence.None;

   public override bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
      => item.FindStart(symbol, breadcrumb);

   public override void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names)
   {
      separator.CollectNames(rules, names);
      item.CollectNames(rules, names);
   }

   public override void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
   {
      separator.CollectTerminals(terminals, true);
      item.CollectTerminals(terminals, true);
   }

   public override bool Equals(GrammarRule other)
   {
      if(object.ReferenceEquals(other, this)) return true;
      if(!(other is RepeatUntilNode x)) return false;
      return this.separator.Equals(x.separator)
         && this.item.Equals(x.item);
   }

   public override bool StartsWith(char c) => item.StartsWith(c);

   /// <summary>
   /// Mirrors the match shape. Both first sets give item .. separator, only item gives item one or
   /// more times, only separator gives separator zero or more times, and neither gives null.
   /// </summary>
   public override GrammarRule FirstSet()
   {
      GrammarRule separatorFirst = separator.FirstSet();
      GrammarRule itemFirst = item.FirstSet();
      if(separatorFirst == null && itemFirst == null)
         return null;
      if(separatorFirst != null && itemFirst != null)
         return itemFirst.RepeatUntil(separatorFirst);
      if(separatorFirst == null)
         return itemFirst.OneOrMore();
      return separatorFirst.ZeroOrMore();
   }

   /// <summary>
   /// The first item is required. Each later round needs separator and item together inside its own
   /// transaction, so a trailing separator with no item is rolled back, not consumed. Passing
   /// allowEmpty false makes every round advance, so the loop cannot spin. For item "a", separator
   /// "," and input "a,a,b", the node matches "a,a" and leaves ",b".
   /// </summary>
   protected override bool TryMatch(ParserContext context)
   {
      context.Begin(false);
      if(!item.Match(context, false))
      {
         context.Rollback();
         return false;
      }
      while(true)
      {
         context.Begin(false);
         if(!separator.Match(context, false))
         {
            // No further separator: undo this round's attempt and commit the items gathered so
            // far.
            context.Rollback();
            context.Commit();
            return true;
         }
         if(!item.Match(context, false))
         {
            // A separator matched but no item followed, so the separator is undone along with the
            // round.
            context.Rollback();
            context.Commit();
            return true;
         }
         context.Commit();
      }
   }

   /// <summary>
   /// Combines item's analysis with separator's.
   /// </summary>
   protected override RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
      => item.Analyze(breadcrumb).Combine(separator.Analyze(breadcrumb));

   /// <summary>
   /// Writes item .. separator, each at this node's precedence.
   /// </summary>
   protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
   {
      item.WriteWithPrecedence(s, flags, Precedence);
      s.Append(" .. ");
      separator.WriteWithPrecedence(s, flags, Precedence);
   }

   internal RepeatUntilNode(GrammarRule item, GrammarRule separator)
   {
      this.item = item;
      this.separator = separator;
   }
}
