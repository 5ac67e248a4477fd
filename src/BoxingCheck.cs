/*
 * Walks every MaxSizeExpression and ReturnNode under the registry and reports a value-typed source
 * that flows into an object-kind slot. One BoxingContext carries the collector for both visits,
 * and ReportBoxing makes the value-type test and reports at error severity.
 */
using System.Runtime.CompilerServices;

internal sealed class BoxingCheck : Checker<CoreTypeRegistry>
{
	public static readonly Checker<CoreTypeRegistry> Instance = new BoxingCheck();

	public BoxingCheck()
	{
	}

	public void Analyze(CoreTypeRegistry registry, DiagnosticCollector result)
	{
		BoxingContext context = new BoxingContext();
		context.Reporter = result;
		ObjectTreeUtil.VisitAll<MaxSizeExpression>(registry, false, context.CheckBoxing);
		ObjectTreeUtil.VisitAll<ReturnNode>(registry, false, context.CheckBoxing);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[Rule("AC896C47-ACB8-4CEF-90D0-952E37A6A855", "Boxing of non-object values is not supported.", RuleLevel.Warning)]
	private static void ReportBoxing(DiagnosticCollector result, ContextBase node, LookupResult type)
	{
		// A value-type source (struct, enum) is boxed where it stands for an object; a reference
		// type is not.
		if (type.SatisfiesConstraint(SymbolKind.ValueType))
		{
			result.Report(node, true, DiagnosticSeverity.Error);
		}
	}

	private sealed class BoxingContext
	{
		public DiagnosticCollector Reporter;

		internal void CheckBoxing(MaxSizeExpression expression)
		{
			// For a MaxSizeExpression, the object-kind test is made on Rank, while the type passed
			// on for the value-type test comes from Bound.
			if (expression.Rank.Value.ReturnType.IsKind(SymbolKind.Object))
			{
				ReportBoxing(Reporter, expression, expression.Bound.Value.ReturnType);
			}
		}

		internal void CheckBoxing(ReturnNode node)
		{
			// HasValue is tested first so that Operand.Value is read only for returns that carry
			// an operand.
			if (node.Operand.HasValue && node.Target.Scope4.Value.IsKind(SymbolKind.Object))
			{
				ReportBoxing(Reporter, node, node.Operand.Value.ReturnType);
			}
		}
	}
}
