/*
 * Collects diagnostics and runs groups of checkers. DiagnosticCollector keeps diagnostics in a
 * list that is sorted lazily the first time AllResults is read. When a rule reports without giving
 * a message, the collector walks the call stack to the nearest method with exactly one Rule
 * attribute and uses that message as the format string. RuleRunner holds checkers that all write
 * into one collector: they either run in a loop that can stop after the first finding or are
 * handed out one at a time as closures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

internal sealed partial class DiagnosticCollector
{
  readonly List<Diagnostic> list;
  /// <summary>
  /// Set once the list has been sorted, so later reads of AllResults skip the sort.
  /// </summary>
  bool ordered;

  public bool HasResults => list.Count > 0;

  public Diagnostic[] AllResults
  {
    get
    {
      if (!ordered)
      {
        ordered = true;
        list.Sort();
      }

      // Returns a copy, or the shared empty array when there is nothing, so callers cannot change
      // the list through the result.
      return list.Count == 0 ? Array.Empty<Diagnostic>() : list.ToArray();
    }
  }

  public void Merge(DiagnosticCollector result)
  {
    foreach (var n in result.AllResults)
      Add(n);
  }

  public int CountResults(DiagnosticSeverity high = DiagnosticSeverity.Fatal, DiagnosticSeverity low = DiagnosticSeverity.Info) => list.Count(x => x.Severity >= low && x.Severity <= high);

  public DiagnosticCollector RemoveResults(bool include, Predicate<Diagnostic> pattern)
  {
    // With include set, removes the diagnostics that match pattern. Otherwise it recurses with the
    // negated pattern, so only matching diagnostics are kept. Returns this for chaining.
    if (include)
      list.RemoveAll(pattern);
    else
      RemoveResults(true, x => !pattern(x));
    return this;
  }

  public override string ToString()
  {
    var sb = new StringBuilder();
    var errors = AllResults;
    for (var i = 0; i < errors.Length; i++)
    {
      // Each diagnostic prints with the previous one in sorted order as context, and with null for
      // the first.
      errors[i].Print(sb, i == 0 ? null : errors[i - 1]);
    }

    return sb.ToString();
  }

  static string MessageType()
  {
    var n = 0;
    // Walks frames upward from this method. The first method carrying exactly one RuleAttribute is
    // taken as the reporting rule, and its Message becomes the format string. Reaching the end of
    // the stack throws.
    for (;;)
    {
      var method = new StackFrame(n++).GetMethod();
      if (method == null)
        break;
      var attributes = method.GetCustomAttributes(typeof(RuleAttribute), false);
      if (attributes.Length != 1)
        continue;
      var attribute = (RuleAttribute)attributes[0];
      return attribute.Message;
    }

    throw ContextErrors.Create("Cannot extract inspection rule error message from stack frame.", Array.Empty<object>());
  }

  internal void CreateInspectionError(ContextBase node, bool showSource, DiagnosticSeverity severity, string message, params object[] args)
  {
    CreateInspectionError(node, showSource, severity, string.Format(message, args));
  }

  internal void CreateInspectionError(ContextBase node, bool showSource, DiagnosticSeverity severity, string message)
  {
    string sourceCode;
    // If rendering the node fails, the exception text is used as the source so the diagnostic is
    // still added. Rendering happens even when showSource is false.
    try
    {
      sourceCode = node.ToSourceText();
    }
    catch (Exception e)
    {
      sourceCode = e.ToString();
    }
    Add(new Diagnostic(node, severity, message, showSource ? sourceCode : null));
  }

  internal void CreateInspectionError(ContextBase node, bool showSource, DiagnosticSeverity severity)
  {
    CreateInspectionError(node, showSource, severity, MessageType());
  }

  internal void CreateInspectionError(ContextBase node, bool showSource, DiagnosticSeverity severity, params object[] args)
  {
    CreateInspectionError(node, showSource, severity, string.Format(MessageType(), args));
  }

  internal void CreateInspectionError(ContextBase node, string location, DiagnosticSeverity severity, string message)
  {
    Add(new Diagnostic(node, severity, message, location));
  }

  internal void CreateInspectionError(ContextBase node, string location, DiagnosticSeverity severity, string message, params object[] args)
  {
    CreateInspectionError(node, location, severity, string.Format(message, args));
  }

  internal DiagnosticCollector()
  {
    list = new List<Diagnostic>(12);
  }

  internal static bool SameSeverity(Diagnostic a, Diagnostic b)
  {
    return a.Severity == b.Severity;
  }
}


[AttributeUsage(AttributeTargets.Method)]
internal sealed class RuleAttribute : Attribute
{
  public readonly RuleLevel Severity;
  public readonly Guid RuleId;
  public readonly string Message;

  /// <summary>
  /// Guid.Parse throws FormatException on a malformed id. This is raised when the attribute is
  /// instantiated, for example by GetCustomAttributes.
  /// </summary>
  public RuleAttribute(string id, string Message, RuleLevel severity) : this(Guid.Parse(id), Message, severity)
  {
  }

  public RuleAttribute(Guid id, string Message, RuleLevel severity)
  {
    this.RuleId = id;
    this.Severity = severity;
    this.Message = Message;
  }
}

internal sealed class RuleRunner<T> where T : class, ContextBase
{
  readonly List<Checker<T>> items;

  public RuleRunner()
  {
    items = new List<Checker<T>>(32);
  }

  public RuleRunner<T> AddRules(params Checker<T>[] inspections)
  {
    // The filter runs lazily while items grows, so a checker repeated within one call is also
    // added only once.
    foreach (var ins in inspections.Where(x => !items.Contains(x)))
      items.Add(ins);
    return this;
  }

  public void RunRules(T context, DiagnosticCollector result, bool first)
  {
    // With first set, the loop stops before the next checker as soon as the collector holds any
    // result, including results present before the call. Otherwise every checker runs.
    foreach (var ins in items.TakeWhile(x => !result.HasResults || !first))
      ins.Analyze(context, result);
  }

  public IEnumerable<Func<bool>> EnumerateRules(T context, DiagnosticCollector result)
  {
    foreach (var item in items)
      yield return () =>
      {
        item.Analyze(context, result);
        return result.HasResults;
      };
  }
}

internal sealed partial class Precondition : IEquatable<Precondition>
{
  readonly Statement3 constraint;
  readonly string contraint;
  readonly string failureMessage;
  readonly string name;

  public bool IsTypeConstraint => constraint is NoopStatement;

  public bool Equals(Precondition other)
  {
    if (other == this) return true;
    if (other == null) return false;
    // Equality compares only name and the constraint statement. The two message strings are
    // ignored.
    return other.name == name && constraint.Equals(other.constraint);
  }

  public override string ToString()
  {
    return $"Precondition[name={name}, contraint={constraint}]";
  }

  /// <summary>
  /// The member argument is stored in contraint, while the contraint argument goes to constraint.
  /// </summary>
  Precondition(string name, Statement3 contraint, string failureMessage, string member)
  {
    this.name = name;
    this.constraint = contraint;
    this.failureMessage = failureMessage;
    this.contraint = member;
  }
}

internal sealed class MessageFormatter
{
  readonly string FlagId;
  readonly string localVariableName;
  readonly string Name;

  /// <summary>
  /// Name is the format string: {0} receives the variable name and {1} the flag id.
  /// </summary>
  public string Message => string.Format(Name, localVariableName, FlagId);

  public MessageFormatter(string name, string variableName, string flagId)
  {
    Name = name;
    localVariableName = StringUtil.OrDefault(variableName, "", true);
    FlagId = StringUtil.OrDefault(flagId, "", true);
  }
}
