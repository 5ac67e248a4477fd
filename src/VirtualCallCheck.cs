/*
 * Visits every CallExpression under the registry and passes each to ReporterContext.CheckCall,
 * which reports through the collector stored on that context.
 */
using System.Runtime.CompilerServices;

internal sealed partial class VirtualCallCheck : Checker<CoreTypeRegistry>
{
	public static readonly Checker<CoreTypeRegistry> Instance = new VirtualCallCheck();

	private VirtualCallCheck()
	{
	}

	public void Analyze(CoreTypeRegistry registry, DiagnosticCollector result)
	{
		ReporterContext context = new ReporterContext();
		context.Reporter = result;
		ObjectTreeUtil.VisitAll<CallExpression>(registry, false, context.CheckCall);
	}

	private sealed partial class ReporterContext
	{
		public DiagnosticCollector Reporter;
	}

	private sealed class MemberFilterContext
	{
		public CallExpression Candidate;

		internal bool Matches(DeclarationBase declaration)
		{
			// True when the declaration is the same type as the declaration behind the candidate
			// call's method target; Candidate must be set before this is called.
			return declaration.IsSameTypeAs(Candidate.Method.Value.Target.Declaration);
		}
	}
}
