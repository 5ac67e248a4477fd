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
    /// Reports a suggestion for each exception the callable y can throw that the delegate type x
    /// does not list as allowed. Types carrying the async annotation are skipped entirely.
    /// </summary>
    private static void CheckThrownExceptions(DiagnosticCollector a, CallableSymbol b, TypeSymbol3 x, CallableSymbol y)
    {
        if (AnnotationExtensions.HasAnnotation(x, WellKnownNames.AsyncName))
            return;

        // When y's return type is a TypeSymbol3 with an implements list, that list is taken as the
        // thrown set; otherwise the targets referenced by y's overloads are used instead.
        HashSet<DeclarationBase> by = new HashSet<DeclarationBase>();
        TypeSymbol3 t;
        if (y.ReturnType.Declaration is TypeSymbol3 && (t = (TypeSymbol3)y.ReturnType.Declaration).ImplementsList.HasValue)
            foreach (MemberSourceNode z in t.ImplementsList.Value.Items)
                by.Add(z.Members.Definition);
        else
            foreach (IContainer jl in y.Overloads)
                if (jl is Symbol km)
                    foreach (DeclarationBase md in km.References.Targets)
                        by.Add(md);

        // Delegate exception constraints.
        HashSet<DeclarationBase> zz = new HashSet<DeclarationBase>();
        if (x.ImplementsList.HasValue)
            foreach (MemberSourceNode zy in x.ImplementsList.Value.Items)
                zz.Add(zy.Members.Definition);

        // Exempt exceptions (disposable, serializable or value-annotated) never produce a report,
        // even when x does not allow them.
        foreach (DeclarationBase aa in by)
            if (!ExceptionDocumentationRules.IsExceptionExempt(aa) && !zz.Contains(aa))
                a.Report(b, true, DiagnosticSeverity.Suggestion, "{0} does not allow exception {1} thrown by: {2}", x.Name, aa.Name, y.ToSourceText());
    }

    /// <summary>
    /// True when following b's lookup target and parameter types never leads back to a. Calling it
    /// with a equal to b therefore detects a self-referring delegate.
    /// </summary>
    private static bool IsAcyclic(TypeSymbol3 a, TypeSymbol3 b)
    {
        return IsAcyclic(a, b, new HashSet<TypeSymbol3>());
    }

    private static bool IsAcyclic(TypeSymbol3 a, TypeSymbol3 b, HashSet<TypeSymbol3> visited)
    {
        // A type that has already been seen counts as acyclic here. This stops infinite recursion
        // on cycles that do not pass through a.
        if (!visited.Add(b))
            return true;
        TypeSymbol3 x;
        if ((x = b.LookupMap.ValueOrNull as TypeSymbol3) != null)
            if (x == a)
                return false;
            else if (!IsAcyclic(a, x, visited))
                return false;
        foreach (ParameterDeclaration y in b.modifiers)
            if (!y.Type.IsEmpty && (x = y.Type.Value.Declaration as TypeSymbol3) != null)
                if (x == a)
                    return false;
                else if (!IsAcyclic(a, x, visited))
                    return false;
        return true;
    }

    public void Analyze(CoreTypeRegistry a, DiagnosticCollector b)
    {
        DelegateChecks x = new DelegateChecks();
        x.Reporter = b;
        ObjectTreeUtil.Traverse<TypeSymbol3>(a, false, x.CheckDelegateType);
        ObjectTreeUtil.Traverse<DeclarationBase>(a, false, x.CheckOverloadedDelegateParams);
        ObjectTreeUtil.Traverse<MaxSizeExpression>(a, false, x.CheckDelegateEventSignature);
        ObjectTreeUtil.Traverse<MemberGroup2>(a, false, x.CheckDelegateCallArguments);
        ObjectTreeUtil.Traverse<OverloadSet3>(a, false, x.CheckDelegateInvokeArguments);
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

        internal void CheckDelegateType(TypeSymbol3 x)
        {
            if (x.IsPartial)
                return;
            // Runs before the constraint check, so a cyclic delegate can get both the error and
            // the suggestions.
            if (!DelegateRules.IsAcyclic(x, x))
                Reporter.Report(x, true, DiagnosticSeverity.Error, "Delegate type directly or indirectly refers back to itself!");
            // Case: Delegate has parameters with constraints.
            if (x.ImplementsList.HasValue)
                foreach (ParameterDeclaration parameter in x.modifiers)
                {
                    // A parameter counts as constrained when an entry with its name exists in the
                    // implements list and that entry has a non-empty key.
                    NamedItemNode item = x.ImplementsList.Value.Find(parameter.Name.Value);
                    if (item != null && !item.Key.IsEmpty)
                        Reporter.Report(parameter, true, DiagnosticSeverity.Suggestion, "Delegate parameters should not have constraints!");
                }
        }

        internal void CheckOverloadedDelegateParams(DeclarationBase x)
        {
            if (!x.IsPartial)
            {
                // Sort methods by name and parameter count.
                ClassSymbol3[] np = x.Methods.OfType<ClassSymbol3>().ToArray();
                // The comparison delegate is created once and then cached; a race between threads
                // only builds an equal delegate twice.
                Comparison<ClassSymbol3> comparison = OverloadComparer.SortComparison ?? (OverloadComparer.SortComparison = new Comparison<ClassSymbol3>(OverloadComparer.Instance.CompareByNameThenOrdinal));
                Array.Sort(np, comparison);

                // Check overload for delegate types in the parameter list.
                ClassSymbol3 l0 = null;
                // After sorting, overloads with the same name and parameter count are adjacent, so
                // each one is compared against the first of its run (l0).
                foreach (ClassSymbol3 method in np)
                {
                    if (l0 == null || !method.Name.Equals(l0.Name) || method.MemberCollection.Count != l0.MemberCollection.Count)
                        l0 = method;
                    else
                        for (int i = 0; i < method.MemberCollection.Count; i++)
                        {
                            // Type.Value is read without checking for a value, so every parameter
                            // in a compared pair must have a type.
                            bool a2 = l0.MemberCollection[i].Type.Value.SatisfiesConstraint(SymbolKind.Delegate);
                            bool a3 = method.MemberCollection[i].Type.Value.SatisfiesConstraint(SymbolKind.Delegate);
                            // A pair differing only in whether a parameter at the same position is
                            // a delegate is reported on both methods, once per differing position.
                            if (a2 != a3)
                            {
                                Reporter.Report(l0, true, DiagnosticSeverity.Error, "Overloaded methods with delegate parameters are not supported!");
                                Reporter.Report(method, true, DiagnosticSeverity.Error, "Overloaded methods with delegate parameters are not supported!");
                            }
                        }
                }
            }
        }

        internal void CheckDelegateEventSignature(MaxSizeExpression x)
        {
            TypeSymbol3 f;
            // The cast to CallableSymbol assumes every MaxSizeExpression is one; otherwise this
            // throws rather than skipping.
            if ((f = x.ReturnType.Declaration as TypeSymbol3) != null)
                DelegateRules.CheckThrownExceptions(Reporter, x, f, x.Bound.Value);
        }

        internal void CheckDelegateCallArguments(MemberGroup2 x)
        {
            ItemList<ParameterDeclaration> ms = x.Scope5.Resolved.Parameters;
            ItemList<CallableSymbol> tt = x.Children;
            // Arguments are paired with parameters by index, so ms must have at least as many
            // entries as tt.
            for (int i = 0; i < tt.Count; i++)
            {
                TypeSymbol3 f;
                if ((f = ms[i].Type.Resolved as TypeSymbol3) != null)
                    DelegateRules.CheckThrownExceptions(Reporter, x, f, tt[i]);
            }
        }

        internal void CheckDelegateInvokeArguments(OverloadSet3 x)
        {
            ConstructorInitializer f;
            if ((f = x.Candidate) != null)
            {
                ItemList<ParameterDeclaration> ms = f.MemberCollection;
                ItemList<CallableSymbol> tt = x.Alternatives;
                // Same index pairing as for calls, but against the candidate's parameters; sets
                // with no candidate are skipped.
                for (int i = 0; i < tt.Count; i++)
                {
                    TypeSymbol3 f2;
                    if ((f2 = ms[i].Type.Resolved as TypeSymbol3) != null)
                        DelegateRules.CheckThrownExceptions(Reporter, x, f2, tt[i]);
                }
            }
        }
    }
}
