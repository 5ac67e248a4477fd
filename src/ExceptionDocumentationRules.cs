using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

// Types with undocumented, thrown exceptions.
internal sealed partial class ExceptionDocumentationRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new ExceptionDocumentationRules();

    private ExceptionDocumentationRules()
    {
    }

    // Undocumented types.
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Rule("E321371A-8F95-4AE7-AFDF-4047C1295A6F", "Type has no documentation.", RuleLevel.Documentation)]
    private static void ReportUndocumented(DiagnosticCollector a, DeclarationBase b)
    {
        // Partial types, and types whose implements list is present but not set, are never
        // reported.
        if (b.IsPartial || b.ImplementsList.HasValue && !b.ImplementsList.Value.IsSet)
            return;

        if (!RequiresDocumentation(b))
            return;

        a.Report(b, false, DiagnosticSeverity.Suggestion);
    }

    internal static bool IsExceptionExempt(DeclarationBase a)
    {
        // Exceptions that these checks ignore: the disposable type and types annotated as
        // serializable or value.
        if (a.FullName.Matches(WellKnownNames.DisposableType) || AnnotationExtensions.HasAnnotation(a, WellKnownNames.SerializableName) || AnnotationExtensions.HasAnnotation(a, WellKnownNames.ValueName))
            return true;
        return false;
    }

    private static bool RequiresDocumentation(DeclarationBase a)
    {
        return a.IsPublic && !a.AllMethodsFlagged;
    }

    private static bool IsReportable(Symbol a)
    {
        return a.RequiredOwner.IsPublic && (a is ConstantExpression || !ArgumentExtensions.IsPlainArgument(a));
    }

    private sealed partial class ExceptionState
    {
        public DiagnosticCollector Reporter;
        public IDictionaryBase<Symbol, IMutableList<DeclarationBase>> ThrownExceptionMap;

        public ExceptionState()
        {
        }

        internal void VisitException(DeclarationBase a)
        {
            ReportUndocumented(Reporter, a);
        }
    }

    public void Analyze(CoreTypeRegistry a, DiagnosticCollector b)
    {
        ExceptionState z = new ExceptionState();
        z.Reporter = b;

        // Undocumented types.
        ObjectTreeUtil.Traverse<DeclarationBase>(a, false, x => z.VisitException(x));

        // Thrown exceptions and invoking methods and properties.
        z.ThrownExceptionMap = new CountSet<Symbol, IMutableList<DeclarationBase>>(12);

        // These passes are meant to fill ThrownExceptionMap, which the graph below reads.
        ObjectTreeUtil.Traverse<Symbol>(a, false, x => z.VisitException(x));
        ObjectTreeUtil.Traverse<MemberSourceNode>(a, false, x => z.VisitException(x));

        // Builds edges from each thrower to the callees that also throw, then walks the graph to
        // report per symbol.
        DependencyGraph<Symbol> cf = new DependencyGraph<Symbol>(null);
        foreach (Symbol symbol in z.ThrownExceptionMap.FirstKeys)
        {
            cf.Process(symbol);
            // Self-calls are excluded so a recursive method does not create a self-edge.
            foreach (Symbol callee in from y in ObjectTreeUtil.Traverse<CallableSymbol>(symbol, null) select y.Callee into y where y != symbol && z.ThrownExceptionMap.ContainsKey(y) select y)
                cf.Process(callee, symbol);
        }

        foreach (Symbol symbol in from y in cf.Process((Comparison2<Symbol>)null) where !ArgumentExtensions.IsPlainArgument(y) select y)
            foreach (DeclarationBase exception in z.ThrownExceptionMap.GetValueOrDefault(symbol, null))
                z.Reporter.Report(symbol, false, DiagnosticSeverity.Suggestion, "Thrown exception is not documented: " + (string)exception.FullName);
    }
}
