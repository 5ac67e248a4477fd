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
    private static void ReportUndocumented(DiagnosticCollector result, DeclarationBase type)
    {
        // Partial types, and types whose implements list is present but not set, are never
        // reported.
        if (type.IsPartial || type.ImplementsList.HasValue && !type.ImplementsList.Value.IsSet)
            return;

        if (!RequiresDocumentation(type))
            return;

        result.Report(type, false, DiagnosticSeverity.Suggestion);
    }

    internal static bool IsExceptionExempt(DeclarationBase type)
    {
        // Exceptions that these checks ignore: the disposable type and types annotated as
        // serializable or value.
        if (type.FullName.Matches(WellKnownNames.DisposableType) || AnnotationExtensions.HasAnnotation(type, WellKnownNames.SerializableName) || AnnotationExtensions.HasAnnotation(type, WellKnownNames.ValueName))
            return true;
        return false;
    }

    private static bool RequiresDocumentation(DeclarationBase type)
    {
        return type.IsPublic && !type.AllMethodsFlagged;
    }

    private static bool IsReportable(Symbol symbol)
    {
        return symbol.RequiredOwner.IsPublic && (symbol is ConstantExpression || !ArgumentExtensions.IsPlainArgument(symbol));
    }

    private sealed partial class ExceptionState
    {
        public DiagnosticCollector Reporter;
        public IDictionaryBase<Symbol, IMutableList<DeclarationBase>> ThrownExceptionMap;

        public ExceptionState()
        {
        }

        internal void VisitException(DeclarationBase type)
        {
            ReportUndocumented(Reporter, type);
        }
    }

    public void Analyze(CoreTypeRegistry context, DiagnosticCollector result)
    {
        ExceptionState state = new ExceptionState();
        state.Reporter = result;

        // Undocumented types.
        ObjectTreeUtil.Traverse<DeclarationBase>(context, false, x => state.VisitException(x));

        // Thrown exceptions and invoking methods and properties.
        state.ThrownExceptionMap = new CountSet<Symbol, IMutableList<DeclarationBase>>(12);

        // These passes are meant to fill ThrownExceptionMap, which the graph below reads.
        ObjectTreeUtil.Traverse<Symbol>(context, false, x => state.VisitException(x));
        ObjectTreeUtil.Traverse<MemberSourceNode>(context, false, x => state.VisitException(x));

        // Builds edges from each thrower to the callees that also throw, then walks the graph to
        // report per symbol.
        DependencyGraph<Symbol> cf = new DependencyGraph<Symbol>(null);
        foreach (Symbol symbol in state.ThrownExceptionMap.FirstKeys)
        {
            cf.Process(symbol);
            // Self-calls are excluded so a recursive method does not create a self-edge.
            foreach (Symbol callee in from y in ObjectTreeUtil.Traverse<CallableSymbol>(symbol, null) select y.Callee into y where y != symbol && state.ThrownExceptionMap.ContainsKey(y) select y)
                cf.Process(callee, symbol);
        }

        foreach (Symbol symbol in from y in cf.Process((Comparison2<Symbol>)null) where !ArgumentExtensions.IsPlainArgument(y) select y)
            foreach (DeclarationBase exception in state.ThrownExceptionMap.GetValueOrDefault(symbol, null))
                state.Reporter.Report(symbol, false, DiagnosticSeverity.Suggestion, "Thrown exception is not documented: " + (string)exception.FullName);
    }
}
