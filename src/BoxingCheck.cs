using System.Runtime.CompilerServices;

internal sealed class BoxingCheck : Checker<CoreTypeRegistry>
{
	public static readonly Checker<CoreTypeRegistry> Instance = new BoxingCheck();

	public BoxingCheck()
	{
	}

	public void Analyze(CoreTypeRegistry a, DiagnosticCollector b)
	{
		BoxingContext context = new BoxingContext();
		context.Reporter = b;
		ObjectTreeUtil.VisitAll<MaxSizeExpression>(a, false, context.CheckBoxing);
		ObjectTreeUtil.VisitAll<ReturnNode>(a, false, context.CheckBoxing);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[Rule("AC896C47-ACB8-4CEF-90D0-952E37A6A855", "Boxing of non-object values is not supported.", RuleLevel.Warning)]
	private static void ReportBoxing(DiagnosticCollector a, ContextBase b, LookupResult x)
	{
		// A value-type source (struct, enum) is boxed where it stands for an object; a reference
		// type is not.
		if (x.SatisfiesConstraint(SymbolKind.ValueType))
		{
			a.Report(b, true, DiagnosticSeverity.Error);
		}
	}

	private sealed class BoxingContext
	{
		public DiagnosticCollector Reporter;

		internal void CheckBoxing(MaxSizeExpression a)
		{
			// Only reported when the rank's return type is object; the bound's return type decides
			// the report.
			if (a.Rank.Value.ReturnType.IsKind(SymbolKind.Object))
			{
				ReportBoxing(Reporter, a, a.Bound.Value.ReturnType);
			}
		}

		internal void CheckBoxing(ReturnNode a)
		{
			// Assignments without an operand are skipped, since there is no source value to test.
			if (a.Operand.HasValue && a.Target.Scope4.Value.IsKind(SymbolKind.Object))
			{
				ReportBoxing(Reporter, a, a.Operand.Value.ReturnType);
			}
		}
	}
}
