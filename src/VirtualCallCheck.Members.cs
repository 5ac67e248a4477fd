internal sealed partial class VirtualCallCheck
{
	private sealed partial class ReporterContext
	{
		/// <summary>
		/// Reports a call through <c>base</c> to an abstract member that the base type declares
		/// itself: no implementation stands behind such a call. An abstract member declared further
		/// up may be implemented by the base type, so it is not reported.
		/// </summary>
		internal void CheckCall(CallExpression call)
		{
			IContainer container = call.Method.Container;
			if (container == null || call.Method.Value == null)
			{
				return;
			}
			NamedReference access = call.Method.Value.Items.Value as NamedReference;
			if (access == null || !(access.Qualifier.Value is LazyEvaluatedExpression))
			{
				return;
			}
			Symbol member = container.DeclaringSymbol;
			if (member == null || !member.IsAbstract || container.DeclaringType == null)
			{
				return;
			}
			MemberFilterContext filter = new MemberFilterContext();
			filter.Candidate = call;
			if (call.Method.Value.Target.Declaration == null || !filter.Matches(container.DeclaringType))
			{
				return;
			}
			Reporter.Report(call, true, DiagnosticSeverity.Error, "Base call to abstract method!");
		}
	}
}
