/*
 * Base class for callable nodes. It lazily computes and caches its owner, signature, return type,
 * overload list and callability in resettable slots, fills each one on first read and clears all
 * of them together in ResetState. Tests on the parent's shape report where the node sits in the
 * tree. Parameter maps the node's position among its siblings to a parameter of the enclosing
 * container, and SelectBest picks the most specific overload by comparing parameter types
 * pairwise.
 */
using System;
using System.Collections.Generic;

internal abstract partial class CallableSymbol : DeferredMember, ISignatureSource, ContextBase, IEquatable<ContextBase>, IPersistenceListener, IFactory, IChildNode, ICallableNode
{
    /// <summary>
    /// Each slot caches one derived value: a getter computes it only when CanClaim is true, and
    /// ResetState clears all five so the next read computes it again.
    /// </summary>
    private ResettableSlot<IOwner> ownerSlot;
    private ResettableSlot<Signature> signatureSlot;
    private ResettableSlot<LookupResult> returnTypeSlot;
    private ResettableSlot<IContainer[]> overloadsSlot;
    private ResettableSlot<bool> isCallableSlot;

    public IOwner Owner2
    {
        get
        {
            if (ownerSlot.CanClaim)
            {
                ownerSlot.Set(ComputeOwner(), null);
            }

            return ownerSlot.Value;
        }
    }

    public abstract bool IsDefinite { get; }
    public MemberGroup2 OwningGroup => Parent is GroupNode2 group ? group.Parent as MemberGroup2 : null;
    public abstract LiteralKind Category { get; }

    public Signature Signature
    {
        get
        {
            if (signatureSlot.CanClaim)
            {
                // Built by the Collect extension over this node and kept until ResetState.
                signatureSlot.Set(this.Collect(), null);
            }

            return signatureSlot.Value;
        }
    }

    public abstract int Arity { get; }

    public override void CollectChildren(ChildCollector collector) => base.CollectChildren(collector);

    [Export]
    public LookupResult ReturnType
    {
        get
        {
            if (returnTypeSlot.CanClaim)
            {
                returnTypeSlot.Set(ComputeReturnType(), null);
            }

            return returnTypeSlot.Value;
        }
    }

    public ParameterDeclaration Parameter
    {
        get
        {
            if (this.OwningGroup is { } group)
            {
                // Uses this node's position in the candidate list of the group's target. When the
                // container has an implicit parameter the position shifts by one, so candidate 0
                // maps to Parameters[1]. A null container gives null.
                if (group.Scope5.Target.Candidates.IndexOf(this) is int index and >= 0)
                {
                    IContainer container = group.Scope5.OptionalItem;
                    if (container == null)
                    {
                        return null;
                    }

                    if (container.HasImplicitParameter)
                    {
                        index++;
                    }

                    return container.Parameters[index];
                }
            }

            // When no group position is found, takes the same position in the member set of an
            // OverloadSet3 parent; any other parent, or a node missing from the alternatives,
            // gives null.
            return this.Parent is OverloadSet3 set && set.Alternatives.IndexOf(this) is int position and >= 0 ? set.Candidate.MemberSet[position] : null;
        }
    }

    [Export]
    public IContainer[] Overloads
    {
        get
        {
            if (overloadsSlot.CanClaim)
            {
                // Copied to an array once so later reads reuse it; the base EnumerateOverloads
                // yields nothing, which gives an empty array.
                overloadsSlot.Set(System.Linq.Enumerable.ToArray(EnumerateOverloads()), null);
            }

            return overloadsSlot.Value;
        }
    }

    /// <summary>
    /// True only when a MaxSizeExpression parent holds this node in Rank; IsImported applies the
    /// same test to Bound.
    /// </summary>
    public bool IsExported => this.Parent is MaxSizeExpression host && host.Rank.IsSame(this);
    public bool IsImported => this.Parent is MaxSizeExpression host && host.Bound.IsSame(this);

    public bool IsCallable
    {
        get
        {
            if (isCallableSlot.CanClaim)
            {
                isCallableSlot.Set(ComputeIsCallable(), null);
            }

            return isCallableSlot.Value;
        }
    }

    /// <summary>
    /// True when the parent holds this node in one of its list slots: group candidates, overload
    /// alternatives or constructor base arguments.
    /// </summary>
    public bool IsMember =>
        this.Parent is GroupNode2 && ((GroupNode2)Parent).Candidates.ContainsChild(this) ||
        this.Parent is OverloadSet3 && ((OverloadSet3)Parent).Alternatives.ContainsChild(this) ||
        this.Parent is ConstructorInitializer && ((ConstructorInitializer)Parent).BaseArguments.ContainsChild(this);

    public bool IsNested => this.Parent is GroupNode2 && ((GroupNode2)Parent).Items.IsSame(this);
    public bool IsLocalOf => this.Parent is NamedReference && ((NamedReference)Parent).Qualifier.IsSame(this);
    public virtual bool IsVariadic => false;
    public bool IsDelegateSite => this.Parent is ParameterDeclaration;
    public bool IsConversion => this.Parent is ReferenceExpression;
    public virtual ExprKind Visibility => default;

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override bool IsComplete()
    {
        // A null return type, or one that is an error, keeps the node incomplete even when the
        // base check passes.
        return base.IsComplete() && this.ReturnType is { IsError: false };
    }

    public override void ResetState()
    {
        base.ResetState();
        ownerSlot.Reset(null);
        signatureSlot.Reset(null);
        returnTypeSlot.Reset(null);
        overloadsSlot.Reset(null);
        isCallableSlot.Reset(null);
    }

    /// <summary>
    /// Scans the candidates in order and keeps those that are applicable and whose parameters match
    /// the arguments. Returns null when none match, or when two matches are each more specific at
    /// some position.
    /// </summary>
    public IContainer SelectBest(bool exact, IEnumerable<IContainer> candidates, ItemList<CallableSymbol> arguments)
    {
        IContainer best = null;

        foreach (var candidate in candidates)
        {
            if (IsApplicable(candidate) && Matches(exact, candidate.Parameters, arguments))
            {
                if (best == null)
                {
                    best = candidate;
                    continue;
                }

                // Each flag records whether that side has a strictly narrower parameter type at
                // some position; if neither flag is set, the earlier candidate stays best.
                bool bestIsMoreDerived = false;
                bool candidateIsMoreDerived = false;

                // Only the shared prefix is compared: with three and two parameters, positions 0
                // and 1. Where each type is a subtype of the other, neither side gains.
                for (int count = MathUtil.Min(best.Parameters.Count, candidate.Parameters.Count), i = 0; i < count; i++)
                {
                    LookupResult p = best.Parameters[i].Type.Target;
                    LookupResult q = candidate.Parameters[i].Type.Target;
                    bool pIsSubtype = p.IsSubtypeOf(q);
                    bool qIsSubtype = q.IsSubtypeOf(p);
                    if (pIsSubtype && !qIsSubtype)
                    {
                        bestIsMoreDerived = true;
                    }

                    if (!pIsSubtype && qIsSubtype)
                    {
                        candidateIsMoreDerived = true;
                    }
                }

                // If best is narrower at position 0 and the candidate at position 1, both flags
                // are set and the whole search ends with null.
                if (bestIsMoreDerived && candidateIsMoreDerived)
                { // ambiguous
                    return null;
                }
                else if (candidateIsMoreDerived)
                {
                    best = candidate;
                    continue;
                }
            }
        }

        return best;
    }

    public virtual Expression2 GetFallback()
    {
        return null;
    }

    protected CallableSymbol()
    {
    }

    protected abstract LookupResult ComputeReturnType();

    protected virtual IOwner ComputeOwner()
    {
        return null;
    }

    protected virtual IEnumerable<IContainer> EnumerateOverloads()
    {
        yield break;
    }
}
