/*
 * Warns about throws specifiers in comments by visiting every NamedNode in the registry. Nodes
 * without a specifier are skipped. A node is reported when its specifier's reference is
 * unresolved, or when it resolves to the declaration whose full name equals
 * WellKnownNames.ExceptionType.
 */
using System.Runtime.CompilerServices;

internal sealed class ThrowsSpecifierRules : Checker<CoreTypeRegistry>
{
  public static readonly Checker<CoreTypeRegistry> Instance = new ThrowsSpecifierRules();

  public ThrowsSpecifierRules()
  {
  }

  public void Analyze(CoreTypeRegistry context, DiagnosticCollector result) => ObjectTreeUtil.ForEach<NamedNode>(context, false, node => Inspect(result, node));

  [MethodImpl(MethodImplOptions.NoInlining)]
  [Rule("020B03C1-60C1-46BE-BA98-45889251FF59", "Unresolved throws specifier in comment.", RuleLevel.Warning)]
  static void Inspect(DiagnosticCollector result, NamedNode node)
  {
    var n = node.ThrowsType;
    if (n == null) return;

    if (n.Reference.Resolved == null)
    {
      result.CreateInspectionError(node, true, DiagnosticSeverity.Error);
      return;
    }

    if (n.Reference.Declaration.FullName != WellKnownNames.ExceptionType) return;
    result.CreateInspectionError(node, true, DiagnosticSeverity.Error);
  }
}
