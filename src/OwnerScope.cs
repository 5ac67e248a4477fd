/*
 * Symbol node that stands for an owner and classifies how a member's code refers to it. Evaluate
 * runs a private visitor over a member, and the visitor records an OwnerReferenceKind. A direct
 * reference gives Self or ExportedSelf, several node kinds give Mixed outright, and a second
 * finding turns any result into Mixed. Compound nodes are walked through nested Evaluate calls,
 * each with a fresh visitor, and several walks stop once a result exists.
 */
using System;
using System.Collections.Generic;

internal sealed partial class OwnerScope : Symbol, IOwner, IAnnotatable, ContextBase, IEquatable<ContextBase>, IPersistenceListener, IFactory
{
    /// <summary>
    /// Callable held by this scope; it is collected only for non-static scopes and hidden by
    /// FilterChild at index 2.
    /// </summary>
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference CallableRef;
    /// <summary>
    /// Tests the same import annotation as GetHasOwnerAnnotation.
    /// </summary>
    public bool IsAnnotated => this.HasAnnotation(WellKnownNames.ImportName);
    public LookupResult ResolvedType => Scope4.Target;
    public override int NodeKind => 6;
    public override bool IsDelegated => false;
    public bool IsOverrideable => false;
    public override IEnumerable<ParameterDeclaration> TypeParameters
    {
        get
        {
            yield break;
        }
    }
    public OwnerScope()
    {
        CallableRef = new ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    /// <summary>
    /// A null member gives default; otherwise returns the result of one visitor pass, which stays
    /// default when nothing matched.
    /// </summary>
    public OwnerReferenceKind Evaluate(DeferredMember member)
    {
        if (member == null)
        {
            return default;
        }

        // A new visitor per call keeps nested evaluations from sharing a result, and it is
        // disposed when the pass ends.
        using (OwnerVisitor visitor = new OwnerVisitor(this))
        {
            member.Accept(visitor, null);
            return visitor.Result;
        }
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
                return Attributes;
            case 1:
                return Declarations;
            case 2:
                return Scope4;
            case 3:
                return Modifiers;
            case 4:
                return Name;
            case 5:
                return CallableRef;
            default:
                return null;
        }
    }

    public override void CollectChildren(ChildCollector collector)
    {
        // Static scopes add no children; otherwise only CallableRef is collected.
        if (IsStatic)
        {
            return;
        }

        collector.Add(CallableRef);
    }

    protected override bool CanBeOverridden => false;

    protected bool GetHasOwnerAnnotation()
    {
        return this.HasAnnotation(WellKnownNames.ImportName);
    }

    protected override Child FilterChild(Child child, ref int index)
    {
        // Returns null instead of CallableRef when it is presented at index 2; any other pairing
        // passes through unchanged.
        if (index == 2 && object.ReferenceEquals(child, CallableRef))
        {
            return null;
        }

        return child;
    }

    private sealed class OwnerVisitor : CodeModelVisitor
    {
        private OwnerReferenceKind result;
        private readonly OwnerScope owner;
        public OwnerReferenceKind Result => result;

        public OwnerVisitor(OwnerScope owner)
        {
            this.owner = owner;
            result = default;
        }

        /// <summary>
        /// A type argument that resolves to this owner counts as a direct reference; one that
        /// resolves to a ValueNode2 with the same required owner counts as Mixed.
        /// </summary>
        public override void Visit(TypeArgument node, object state)
        {
            if (ReferenceEquals(node.Argument.ResolvedTarget, owner))
            {
                Combine(node.IsExported ? OwnerReferenceKind.ExportedSelf : OwnerReferenceKind.Self);
                return;
            }

            if (node.Argument.ResolvedTarget is ValueNode2 value && ReferenceEquals(value.RequiredOwner, owner.RequiredOwner))
            {
                Combine(OwnerReferenceKind.Mixed);
                return;
            }
        }

        public override void Visit(NamedReference node, object state)
        {
            // Only named references whose member target is this owner count; all others are
            // ignored.
            if (!ReferenceEquals(node.namedMembers.ResolvedTarget, owner))
            {
                return;
            }

            Combine(node.IsExported ? OwnerReferenceKind.ExportedSelf : OwnerReferenceKind.Self);
            return;
        }

        public override void Visit(ExceptionDocumentation node, object state)
        {
            // Children are visited in this same pass, so a single child can leave Self in place;
            // the loop stops once any result exists.
            foreach (Statement2 child in node.Children)
            {
                if (IsDone)
                {
                    break;
                }

                child.Accept(this, state);
            }
        }

        /// <summary>
        /// IdentifiedNode, EmptyNode3, PairNode2, BranchNode, CompositeNode and BlockContainer each
        /// record Mixed without looking inside.
        /// </summary>
        public override void Visit(IdentifiedNode node, object state)
        {
            Combine(OwnerReferenceKind.Mixed);
        }

        public override void Visit(ConstructorInitializer node, object state)
        {
            // Only concrete initializers are examined, through their Attributes2 target.
            if (node.IsConcrete)
            {
                node.Attributes2.Target.Accept(this, state);
            }
        }

        public override void Visit(EmptyNode3 node, object state)
        {
            Combine(OwnerReferenceKind.Mixed);
        }

        public override void Visit(ListNode3 node, object state)
        {
            foreach (Statement2 child in node.Children)
            {
                if (IsDone)
                {
                    break;
                }

                // Each child gets a separate visitor, and the first child with any finding marks
                // this pass Mixed, even if that child alone found only Self.
                if (owner.Evaluate(child) != default)
                {
                    Combine(OwnerReferenceKind.Mixed);
                    break;
                }
            }
        }

        public override void Visit(PairNode2 node, object state)
        {
            Combine(OwnerReferenceKind.Mixed);
        }

        public override void Visit(BranchNode node, object state)
        {
            Combine(OwnerReferenceKind.Mixed);
        }

        public override void Visit(CompositeNode node, object state)
        {
            Combine(OwnerReferenceKind.Mixed);
        }

        public override void Visit(ConditionNode node, object state)
        {
            // Expression is evaluated first and Alternative only when it is set; a finding in
            // either one marks Mixed. Receiver is not examined.
            if (owner.Evaluate(node.Expression.Target) != default || (node.Alternative.IsNotDefault && owner.Evaluate(node.Alternative.Target) != default))
            {
                Combine(OwnerReferenceKind.Mixed);
                return;
            }
        }

        public override void Visit(PairNode3 node, object state)
        {
            // Only First is followed, and only when it is set.
            if (node.First.IsNotDefault)
            {
                node.First.Target.Accept(this, state);
            }
        }

        public override void Visit(ParameterDeclaration node, object state)
        {
            // Modifiers are visited first; if they record nothing, the parameter itself records
            // Mixed, so a visited parameter always leaves a non-default result.
            if (node.Modifiers.IsNotDefault)
            {
                node.Modifiers.Target.Accept(this, state);
            }

            if (result == default)
            {
                Combine(OwnerReferenceKind.Mixed);
            }
        }

        public override void Visit(SwitchNode node, object state)
        {
            // The selector is visited in this pass. Statements in each section are then evaluated
            // separately, stopping at the first finding or once a result exists.
            node.Selector.Target.Accept(this, state);

            if (IsDone)
            {
                return;
            }

            foreach (SwitchSection option in node.Sections)
            {
                foreach (Statement2 statement in option.Statements)
                {
                    if (IsDone)
                    {
                        return;
                    }

                    if (owner.Evaluate(statement) != default)
                    {
                        Combine(OwnerReferenceKind.Mixed);
                        return;
                    }
                }
            }
        }

        public override void Visit(ReferenceExpression node, object state)
        {
            if (node.Inner.IsNotDefault)
            {
                node.Inner.Target.Accept(this, state);
            }
        }

        public override void Visit(ReturnNode node, object state)
        {
            // Value is visited in this pass with a null state. Result, when set, is evaluated
            // separately and marks Mixed on any finding.
            node.Value.Target.Accept(this, null);

            if (node.Result.IsNotDefault)
            {
                if (owner.Evaluate(node.Result.Target) != default)
                {
                    Combine(OwnerReferenceKind.Mixed);
                    return;
                }
            }
        }

        public override void Visit(BlockContainer node, object state)
        {
            Combine(OwnerReferenceKind.Mixed);
        }

        /// <summary>
        /// True once any kind has been recorded.
        /// </summary>
        private bool IsDone => result != default;

        /// <summary>
        /// The first kind is kept as it is, and any later one turns the result into Mixed, even the
        /// same kind: Self followed by Self gives Mixed.
        /// </summary>
        private void Combine(OwnerReferenceKind kind)
        {
            if (result == default)
            {
                result = kind;
            }
            else
            {
                result = OwnerReferenceKind.Mixed;
            }
        }
    }
}
