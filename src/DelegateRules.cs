using System;
using System.Collections.Generic;
using System.Linq;

// Types with broken delegates.
internal sealed class DelegateRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new DelegateRules();

    private DelegateRules()
    {
    }

    /// <summary>
    /// Reports a suggestion for each exception the callable can throw that the delegateType
    /// does not list as allowed. Types carrying the async annotation are skipped entirely.
    /// </summary>
    private static void CheckThrownExceptions(DiagnosticCollector result, CallableSymbol location, TypeSymbol3 delegateType, CallableSymbol callable)
    {
        if (AnnotationExtensions.HasAnnotation(delegateType, WellKnownNames.AsyncName))
            return;

        // When the callable's return type is a TypeSymbol3 with an implements list, that list is taken as the
        // thrown set; otherwise the targets referenced by its overloads are used instead.
        HashSet<DeclarationBase> thrown = new HashSet<DeclarationBase>();
        TypeSymbol3 returnType;
        if (callable.ReturnType.Declaration is TypeSymbol3 && (returnType = (TypeSymbol3)callable.ReturnType.Declaration).ImplementsList.HasValue)
            foreach (MemberSourceNode entry in returnType.ImplementsList.Value.Items)
                thrown.Add(entry.Members.Definition);
        else
            foreach (IContainer overload in callable.Overloads)
                if (overload is Symbol symbol)
                    foreach (DeclarationBase target in symbol.References.Targets)
                        thrown.Add(target);

        // Delegate exception constraints.
        HashSet<DeclarationBase> allowed = new HashSet<DeclarationBase>();
        if (delegateType.ImplementsList.HasValue)
            foreach (MemberSourceNode allowedEntry in delegateType.ImplementsList.Value.Items)
                allowed.Add(allowedEntry.Members.Definition);

        // Exempt exceptions (disposable, serializable or value-annotated) never produce a report,
        // even when delegateType does not allow them.
        foreach (DeclarationBase exception in thrown)
            if (!ExceptionDocumentationRules.IsExceptionExempt(exception) && !allowed.Contains(exception))
                result.Report(location, true, DiagnosticSeverity.Suggestion, "{0} does not allow exception {1} thrown by: {2}", delegateType.Name, exception.Name, callable.ToSourceText());
    }

    /// <summary>
    /// True when following type's lookup target and parameter types never leads back to origin. Calling it
    /// with origin equal to type therefore detects a self-referring delegate.
    /// </summary>
    private static bool IsAcyclic(TypeSymbol3 origin, TypeSymbol3 type)
    {
        return IsAcyclic(origin, type, new HashSet<TypeSymbol3>());
    }

    private static bool IsAcyclic(TypeSymbol3 origin, TypeSymbol3 type, HashSet<TypeSymbol3> visited)
    {
        // A type that has already been seen counts as acyclic here. This stops infinite recursion
        // on cycles that do not pass through origin.
        if (!visited.Add(type))
            return true;
        TypeSymbol3 next;
        if ((next = type.LookupMap.ValueOrNull as TypeSymbol3) != null)
            if (next == origin)
                return false;
            else if (!IsAcyclic(origin, next, visited))
                return false;
        foreach (ParameterDeclaration parameter in type.modifiers)
            if (!parameter.Type.IsEmpty && (next = parameter.Type.Value.Declaration as TypeSymbol3) != null)
                if (next == origin)
                    return false;
                else if (!IsAcyclic(origin, next, visited))
                    return false;
        return true;
    }

    public void Analyze(CoreTypeRegistry context, DiagnosticCollector result)
    {
        DelegateChecks checks = new DelegateChecks();
        checks.Reporter = result;
        ObjectTreeUtil.Traverse<TypeSymbol3>(context, false, checks.CheckDelegateType);
        ObjectTreeUtil.Traverse<DeclarationBase>(context, false, checks.CheckOverloadedDelegateParams);
        ObjectTreeUtil.Traverse<MaxSizeExpression>(context, false, checks.CheckDelegateEventSignature);
        ObjectTreeUtil.Traverse<MemberGroup2>(context, false, checks.CheckDelegateCallArguments);
        ObjectTreeUtil.Traverse<OverloadSet3>(context, false, checks.CheckDelegateInvokeArguments);
    }

    [Serializable]
    private sealed class OverloadComparer
    {
        public static readonly OverloadComparer Instance = new OverloadComparer();
        public static Comparison<ClassSymbol3> SortComparison;

        public OverloadComparer()
        {
        }

        internal int CompareByNameThenOrdinal(ClassSymbol3 a, ClassSymbol3 b)
        {
            int c;
            if ((c = a.Name.Value.CompareTo(b.Name.Value)) != 0)
                return c;
            else
                return a.MemberCollection.Count.CompareTo(b.MemberCollection.Count);
        }
    }

    private sealed class DelegateChecks
    {
        public DiagnosticCollector Reporter;

        public DelegateChecks()
        {
        }

        internal void CheckDelegateType(TypeSymbol3 type)
        {
            if (type.IsPartial)
                return;
            // Runs before the constraint check, so a cyclic delegate can get both the error and
            // the suggestions.
            if (!DelegateRules.IsAcyclic(type, type))
                Reporter.Report(type, true, DiagnosticSeverity.Error, "Delegate type directly or indirectly refers back to itself!");
            // Case: Delegate has parameters with constraints.
            if (type.ImplementsList.HasValue)
                foreach (ParameterDeclaration parameter in type.modifiers)
                {
                    // A parameter counts as constrained when an entry with its name exists in the
                    // implements list and that entry has a non-empty key.
                    NamedItemNode item = type.ImplementsList.Value.Find(parameter.Name.Value);
                    if (item != null && !item.Key.IsEmpty)
                        Reporter.Report(parameter, true, DiagnosticSeverity.Suggestion, "Delegate parameters should not have constraints!");
                }
        }

        internal void CheckOverloadedDelegateParams(DeclarationBase declaration)
        {
            if (!declaration.IsPartial)
            {
                // Sort methods by name and parameter count.
                ClassSymbol3[] methods = declaration.Methods.OfType<ClassSymbol3>().ToArray();
                // The comparison delegate is created once and then cached; a race between threads
                // only builds an equal delegate twice.
                Comparison<ClassSymbol3> comparison = OverloadComparer.SortComparison ?? (OverloadComparer.SortComparison = new Comparison<ClassSymbol3>(OverloadComparer.Instance.CompareByNameThenOrdinal));
                Array.Sort(methods, comparison);

                // Check overload for delegate types in the parameter list.
                ClassSymbol3 first = null;
                // After sorting, overloads with the same name and parameter count are adjacent, so
                // each one is compared against the first of its run.
                foreach (ClassSymbol3 method in methods)
                {
                    if (first == null || !method.Name.Equals(first.Name) || method.MemberCollection.Count != first.MemberCollection.Count)
                        first = method;
                    else
                        for (int i = 0; i < method.MemberCollection.Count; i++)
                        {
                            // Type.Value is read without checking for a value, so every parameter
                            // in a compared pair must have a type.
                            bool firstIsDelegate = first.MemberCollection[i].Type.Value.SatisfiesConstraint(SymbolKind.Delegate);
                            bool methodIsDelegate = method.MemberCollection[i].Type.Value.SatisfiesConstraint(SymbolKind.Delegate);
                            // A pair differing only in whether a parameter at the same position is
                            // a delegate is reported on both methods, once per differing position.
                            if (firstIsDelegate != methodIsDelegate)
                            {
                                Reporter.Report(first, true, DiagnosticSeverity.Error, "Overloaded methods with delegate parameters are not supported!");
                                Reporter.Report(method, true, DiagnosticSeverity.Error, "Overloaded methods with delegate parameters are not supported!");
                            }
                        }
                }
            }
        }

        internal void CheckDelegateEventSignature(MaxSizeExpression expression)
        {
            TypeSymbol3 delegateType;
            // The cast to CallableSymbol assumes every MaxSizeExpression is one; otherwise this
            // throws rather than skipping.
            if ((delegateType = expression.ReturnType.Declaration as TypeSymbol3) != null)
                DelegateRules.CheckThrownExceptions(Reporter, expression, delegateType, expression.Bound.Value);
        }

        internal void CheckDelegateCallArguments(MemberGroup2 call)
        {
            ItemList<ParameterDeclaration> parameters = call.Scope5.Resolved.Parameters;
            ItemList<CallableSymbol> arguments = call.Children;
            // Arguments are paired with parameters by index, so parameters must have at least as many
            // entries as arguments.
            for (int i = 0; i < arguments.Count; i++)
            {
                TypeSymbol3 delegateType;
                if ((delegateType = parameters[i].Type.Resolved as TypeSymbol3) != null)
                    DelegateRules.CheckThrownExceptions(Reporter, call, delegateType, arguments[i]);
            }
        }

        internal void CheckDelegateInvokeArguments(OverloadSet3 invocation)
        {
            ConstructorInitializer candidate;
            if ((candidate = invocation.Candidate) != null)
            {
                ItemList<ParameterDeclaration> parameters = candidate.MemberCollection;
                ItemList<CallableSymbol> arguments = invocation.Alternatives;
                // Same index pairing as for calls, but against the candidate's parameters; sets
                // with no candidate are skipped.
                for (int i = 0; i < arguments.Count; i++)
                {
                    TypeSymbol3 delegateType;
                    if ((delegateType = parameters[i].Type.Resolved as TypeSymbol3) != null)
                        DelegateRules.CheckThrownExceptions(Reporter, invocation, delegateType, arguments[i]);
                }
            }
        }
    }
}
