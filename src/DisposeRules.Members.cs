using System.Linq;

internal sealed partial class DisposeRules
{
    /// <summary>
    /// The value a dispose call disposes: the qualifier of <c>x.Dispose()</c>, else the first
    /// argument of the extension method; null when there is none.
    /// </summary>
    static CallableSymbol GetDisposalReceiver(MemberGroup2 node)
    {
        if (node.Members.Target is NamedReference reference && reference.Qualifier.Target != null)
            return reference.Qualifier.Target;
        return node.Children.Count > 0 ? node.Children[0] : null;
    }

    /// <summary>
    /// True when the statement after <paramref name="statement"/> in its block assigns null to the
    /// field <paramref name="owner"/>.
    /// </summary>
    static bool IsNullAssignmentOf(ReferenceNode2 statement, IOwner owner)
    {
        ExceptionDocumentation block = statement?.Parent as ExceptionDocumentation;
        if (block == null)
            return false;
        int i = IndexOf(block, statement);
        if (i < 0 || i + 1 >= block.Children.Count)
            return false;
        MaxSizeExpression assignment = (block.Children[i + 1] as ReferenceNode2)?.TargetRef.Target as MaxSizeExpression;
        return assignment != null && IsNullLiteral(assignment.Bound.Target) && assignment.Rank.Target != null && assignment.Rank.Target.Owner2 == owner;
    }

    /// <summary>
    /// The name of the field that a statement of a disposal method assigns null to; null for any
    /// other statement.
    /// </summary>
    static string GetClearedField(Statement2 statement)
    {
        MaxSizeExpression assignment = (statement as ReferenceNode2)?.TargetRef.Target as MaxSizeExpression;
        if (assignment == null || !IsNullLiteral(assignment.Bound.Target) || assignment.Rank.Target == null)
            return null;
        OwnerScope field = assignment.Rank.Target.Owner2 as OwnerScope;
        return field?.Name.Target;
    }

    /// <summary>
    /// An owning field may only be set to null right after its disposal; otherwise what it held
    /// is lost undisposed.
    /// </summary>
    static void CheckAssignment(DiagnosticCollector result, MaxSizeExpression node)
    {
        CallableSymbol target = node.Rank.Target;
        if (target == null || !IsNullLiteral(node.Bound.Target))
            return;
        IOwner owner = target.Owner2;
        if (owner == null || !TypeTestExtensions.IsOwnerScope(owner) || !owner.IsOwning)
            return;
        ReferenceNode2 statement = node.Parent as ReferenceNode2;
        ExceptionDocumentation block = statement?.Parent as ExceptionDocumentation;
        if (block == null)
            return;
        int i = IndexOf(block, statement);
        MemberGroup2 previous = i > 0 ? (block.Children[i - 1] as ReferenceNode2)?.TargetRef.Target as MemberGroup2 : null;
        if (previous != null && IsDisposeOrDisposable(previous) && GetDisposalReceiver(previous)?.Owner2 == owner)
            return;
        result.CreateInspectionError(node, true, DiagnosticSeverity.Error, "Owning field is cleared without disposal.");
    }

    static bool IsNullLiteral(CallableSymbol value)
    {
        return value is ReferenceLeaf leaf && leaf.target.Target is EmptyNode4;
    }

    static int IndexOf(ExceptionDocumentation block, Statement2 statement)
    {
        for (int i = 0; i < block.Children.Count; i++)
        {
            if (block.Children[i] == statement)
                return i;
        }
        return -1;
    }

    sealed partial class DisposeContext
    {
        /// <summary>
        /// A class with fields to dispose needs a disposal method of its own that clears them; the
        /// constructors of a disposable class are checked for the catch-all/dispose wrapper.
        /// </summary>
        internal void VisitClass(ClassSymbol2 node)
        {
            if (node.IsPartial)
                return;
            string[] fields = NonDisposableFields(node);
            ClassSymbol3 disposal = FindOwnerClass(node);
            if (disposal == null || !disposal.RequiredOwner.IsSameTypeAs(node))
                CheckMissingDisposal(Results, node, fields);
            else if (disposal.Attributes2.IsNotDefault)
                CheckFieldsCleared(Results, disposal, fields);
            if (!node.HasEntryMethod)
                return;
            foreach (ConstructorInitializer constructor in node.Methods.OfType<ConstructorInitializer>())
            {
                if (!constructor.IsContained && constructor.Attributes2.IsNotDefault)
                    CheckDisposableConstructor(Results, constructor);
            }
        }

        /// <summary>
        /// A call's argument is checked against its parameter, as a returned value is against its
        /// method: a parameter carrying MarshalName takes ownership, any other only borrows.
        /// </summary>
        internal void VisitArgument(CallableSymbol node)
        {
            ParameterDeclaration parameter = node.OwningGroup == null ? null : node.Parameter;
            if (parameter == null)
                return;
            AssignmentInspectionImpl(Results, TransferredObjects, node, node, node.Visibility, AnnotationExtensions.HasAnnotation(parameter, WellKnownNames.MarshalName) ? ExprKind.Transferred : ExprKind.Borrowed);
        }

        /// <summary>
        /// A local initialized with a created value holds it from then on, so it is no longer
        /// orphaned.
        /// </summary>
        internal void VisitLocal(PairNode3 node)
        {
            CallableSymbol value = node.First.ValueOrNull;
            if (value != null && value.Visibility == ExprKind.Created)
                TransferredObjects.Remove(value);
        }

        /// <summary>
        /// Disposing a created value is where it ends, so it is no longer orphaned.
        /// </summary>
        internal void VisitDisposeTransfer(MemberGroup2 node)
        {
            if (!IsDisposeOrDisposable(node))
                return;
            CallableSymbol receiver = GetDisposalReceiver(node);
            if (receiver != null && receiver.Visibility == ExprKind.Created)
                TransferredObjects.Remove(receiver);
        }
    }
}
