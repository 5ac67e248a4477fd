// Types with by-reference parameters with conflicting usage.
internal sealed class ByRefRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new ByRefRules();

    public ByRefRules()
    {
    }

    public void Analyze(CoreTypeRegistry a, DiagnosticCollector b)
    {
        ObjectTreeUtil.Traverse<ClassSymbol3>(a, false, x =>
        {
            // Concrete methods only.
            if (!x.IsConcrete)
                return;

            ObjectTreeUtil.Traverse<MemberGroup2>(x, false, y =>
            {
                // Only calls whose target resolves to a ClassSymbol3 are checked.
                if (!(y.Scope5.ValueOrNull is ClassSymbol3 z))
                    return;

                // Caller parameter list.
                for (int i = 0; i < x.MemberSet.Count; i++)
                {
                    ParameterDeclaration parameter = x.MemberSet[i];
                    // Only ref and out parameters of the enclosing method are considered; by-value
                    // parameters cannot conflict.
                    if (parameter.Mode.Raw == ParameterMode.Ref || parameter.Mode.Raw == ParameterMode.Out)
                    {
                        // Callee argument list.
                        bool byValue = false;
                        bool byRef = false;
                        for (int i2 = 0; i2 < y.Children.Count; i2++)
                        {
                            TypeArgument argument;
                            if ((argument = y.Children[i2] as TypeArgument) != null && argument.Argument.Referent == parameter)
                            {
                                // When the callee is delegated, its first parameter has no
                                // matching argument, so the index moves forward by one.
                                ParameterMode md = z.MemberCollection[i2 + (z.IsDelegated ? 1 : 0)].Mode.Raw;
                                byValue |= md == ParameterMode.ByValue; // By-value.
                                byRef |= md == ParameterMode.Ref || md == ParameterMode.Out; // By-reference.

                                // Once both modes have been seen the answer cannot change, so the
                                // remaining arguments are skipped.
                                if (byValue & byRef)
                                    break;
                            }
                        }
                        if (byValue & byRef)
                            b.Report(y, true, DiagnosticSeverity.Warning, $"By-reference parameter '{parameter.Name.Value}' of enclosing method is passed as argument both by-value and by-reference!");
                    }
                }
            });
        });
    }
}
