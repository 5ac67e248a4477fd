// Types with by-reference parameters with conflicting usage.
internal sealed class ByRefRules : Checker<CoreTypeRegistry>
{
    /// <summary>
    /// Shared instance; the class keeps no state between Analyze calls.
    /// </summary>
    public static readonly Checker<CoreTypeRegistry> Instance = new ByRefRules();

    public ByRefRules()
    {
    }

    public void Analyze(CoreTypeRegistry context, DiagnosticCollector result)
    {
        // Visits every ClassSymbol3 in the registry. For each concrete one, a nested traversal
        // visits the MemberGroup2 call nodes under that method.
        ObjectTreeUtil.Traverse<ClassSymbol3>(context, false, method =>
        {
            // Concrete methods only.
            if (!method.IsConcrete)
                return;

            ObjectTreeUtil.Traverse<MemberGroup2>(method, false, call =>
            {
                // Only calls whose Scope5 resolves to a ClassSymbol3 are checked, because the
                // callee's parameter modes are needed.
                if (!(call.Scope5.ValueOrNull is ClassSymbol3 callee))
                    return;

                // Caller parameter list.
                for (int i = 0; i < method.MemberSet.Count; i++)
                {
                    ParameterDeclaration parameter = method.MemberSet[i];
                    // Only ref and out parameters of the enclosing method are checked; by-value
                    // parameters never produce a report.
                    if (parameter.Mode.Raw == ParameterMode.Ref || parameter.Mode.Raw == ParameterMode.Out)
                    {
                        // Callee argument list.
                        bool byValue = false;
                        bool byRef = false;
                        for (int i2 = 0; i2 < call.Children.Count; i2++)
                        {
                            TypeArgument argument;
                            // Only TypeArgument children whose Argument refers to this very
                            // parameter count, so the same parameter can be matched at several
                            // argument positions.
                            if ((argument = call.Children[i2] as TypeArgument) != null && argument.Argument.Referent == parameter)
                            {
                                // An argument index maps to the callee parameter at the same
                                // index. When IsDelegated is set, it is shifted by one, so
                                // argument 0 reads MemberCollection[1].
                                ParameterMode mode = callee.MemberCollection[i2 + (callee.IsDelegated ? 1 : 0)].Mode.Raw;
                                byValue |= mode == ParameterMode.ByValue; // By-value.
                                byRef |= mode == ParameterMode.Ref || mode == ParameterMode.Out; // By-reference.

                                // Once both modes are seen, the remaining arguments cannot change
                                // the outcome.
                                if (byValue & byRef)
                                    break;
                            }
                        }
                        // At most one warning per parameter per call, reported on the call node.
                        if (byValue & byRef)
                            result.Report(call, true, DiagnosticSeverity.Warning, $"By-reference parameter '{parameter.Name.Value}' of enclosing method is passed as argument both by-value and by-reference!");
                    }
                }
            });
        });
    }
}
