/*
 * Filters paths by prioritised include and exclude rules, and matches diagnostics by text. A
 * RuleGroupBase holds a default result and two rule lists. Evaluate runs the excludes, then the
 * includes, and the matching rule with the highest Counter sets the result. FilterRuleNode fixes
 * the group to FilePath values and FilterRule, whose Accepts and Rejects test a path against its
 * pattern and name. OperatorFilterNode separately tests a diagnostic's code and message, each with
 * its own operator.
 */
using System.Collections.Generic;

internal sealed class FilterRuleNode : RuleGroupBase<FilePath, FilterRule, FilterRuleNode>
{
    public override int ChildCount => 3;

    /// <summary>
    /// Slots 0 to 2 are the inherited Result, Excludes and Includes fields.
    /// </summary>
    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0: return Result;
            case 1: return Excludes;
            case 2: return Includes;
            default: return null;
        }
    }
}

internal sealed class FilterRule : ValueFilter<FilePath>
{
    public readonly ReferenceNode.ClassReference<string>.AlwaysSetClassReference Name;
    public readonly ReferenceNode.ClassReference<FilePath>.AlwaysSetClassReference Pattern;

    public override int ChildCount => 3;

    public FilterRule()
    {
        Pattern = new ReferenceNode.ClassReference<FilePath>.AlwaysSetClassReference(this);
        Name = new ReferenceNode.ClassReference<string>.AlwaysSetClassReference(this);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0: return Name;
            case 1: return Pattern;
            case 2: return Counter;
            default: return null;
        }
    }

    /// <summary>
    /// An unset pattern accepts nothing; otherwise the pattern must cover the path.
    /// </summary>
    public override bool Accepts(FilePath path)
    {
        if (Pattern.IsDefault)
            return false;
        return Pattern.Target.Covers(path, true);
    }

    /// <summary>
    /// A directory matches only when the pattern is set and the directory covers it, the reverse
    /// direction of Accepts. For any other path, each condition that is set (name, pattern) must be
    /// covered by the path; with neither set, every non-directory path matches.
    /// </summary>
    public override bool Rejects(FilePath path)
    {
        if (path.IsDirectory)
            return !Pattern.IsDefault && path.Covers(Pattern.Target, true);
        if (Name.IsNotDefault && !path.Covers(Name.Target, true))
            return false;
        if (Pattern.IsNotDefault && !path.Covers(Pattern.Target, true))
            return false;
        return true;
    }

    /// <summary>
    /// Unset parts print as *, and so does an empty name. For example, no pattern, name foo and
    /// counter 2 give "* | foo @ 2".
    /// </summary>
    public override string ToString()
    {
        string pattern = Pattern.IsDefault ? "*" : Pattern.Target.ToString();
        string name = Name.IsDefault || Name.Target == "" ? "*" : Name.Target;
        return string.Format("{0} | {1} @ {2}", pattern, name, Counter.StoredValue);
    }
}

internal abstract class RuleGroupBase<TValue, TRule, TGroup> : ContextHolder
    where TRule : ValueFilter<TValue>
    where TGroup : RuleGroupBase<TValue, TRule, TGroup>
{
    public readonly ReferenceNode.EnumReference<FilterResult> Result;
    public readonly ItemList<TRule>.ChildListSlot Excludes;
    public readonly ItemList<TRule>.ChildListSlot Includes;

    /// <summary>
    /// Starts from the stored default and a priority below any counter, then lets each matching
    /// rule with a strictly higher Counter overwrite the result. Excludes run first, so on a tie
    /// the exclude wins. Example: default Include, a matching exclude at 3 and a matching include
    /// at 7 give Include; make the include 3 and the result is Exclude.
    /// </summary>
    public FilterResult Evaluate(TValue value)
    {
        int priority = int.MinValue;
        FilterResult result = Result.StoredValue;
        Evaluate(value, Excludes, FilterResult.Exclude, ref priority, ref result);
        Evaluate(value, Includes, FilterResult.Include, ref priority, ref result);
        return result;
    }

    protected RuleGroupBase()
    {
        Excludes = new ItemList<TRule>.ChildListSlot(this);
        Includes = new ItemList<TRule>.ChildListSlot(this);
        Result = new ReferenceNode.EnumReference<FilterResult>(this);
    }

    private static void Evaluate(TValue value, IEnumerable<TRule> rules, FilterResult outcome, ref int priority, ref FilterResult result)
    {
        // Exclude rules count only through Rejects, while include rules count through Rejects or
        // Accepts. A rule whose Counter is not above the current priority is skipped without being
        // tested.
        foreach (TRule rule in rules)
        {
            if (rule.Counter.StoredValue > priority)
            {
                if (rule.Rejects(value) || (outcome == FilterResult.Include && rule.Accepts(value)))
                {
                    priority = rule.Counter.StoredValue;
                    result = outcome;
                }
            }
        }
    }
}

internal sealed class OperatorFilterNode : ContextHolder
{
    public readonly ReferenceNode.ClassReference<string>.SetClassReference LeftValue;
    public readonly ReferenceNode.EnumReference<Operator> LeftOperator;
    public readonly ReferenceNode.ClassReference<string>.SetClassReference RightValue;
    public readonly ReferenceNode.EnumReference<Operator> RightOperator;

    public override int ChildCount => 4;

    public OperatorFilterNode()
    {
        // Both values start as "", which Matches reads as no condition on that side.
        LeftValue = new ReferenceNode.ClassReference<string>.SetClassReference(this, "");
        LeftOperator = new ReferenceNode.EnumReference<Operator>(this);
        RightValue = new ReferenceNode.ClassReference<string>.SetClassReference(this, "");
        RightOperator = new ReferenceNode.EnumReference<Operator>(this);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0: return LeftValue;
            case 1: return LeftOperator;
            case 2: return RightValue;
            case 3: return RightOperator;
            default: return null;
        }
    }

    public bool Matches(Diagnostic diagnostic)
    {
        // A diagnostic whose Kind is the default value never matches. The code is tested on the
        // left and the message on the right, and both must hold. For example, Prefix with "CS" on
        // the left and "" on the right matches any code starting with CS, whatever the message.
        if (diagnostic.Kind == default)
            return false;
        bool left = LeftValue.Target == "" || Matches(diagnostic.Code, LeftOperator.StoredValue, LeftValue.Target);
        bool right = RightValue.Target == "" || Matches(diagnostic.Message, RightOperator.StoredValue, RightValue.Target);
        return left & right;
    }

    [HotPath]
    private static bool Matches(string text, Operator op, string value)
    {
        // Any Operator value outside the four named ones gives false.
        switch (op)
        {
            case Operator.Equal:
                return text == value;
            case Operator.Contain:
                return text.Contains(value);
            case Operator.Prefix:
                return text.StartsWith(value);
            case Operator.Suffix:
                return text.EndsWith(value);
            default:
                return false;
        }
    }

    public enum Operator
    {
        /// <summary>
        /// Equal is 0, so it is the enum's default value.
        /// </summary>
        Equal = 0,
        Contain = 1,
        Prefix = 2,
        Suffix = 3,
    }
}
