/*
 * A parameter node with attributes, a callable modifier reference, a name, a parameter mode and a
 * type reference, exposed through GetChild indices 0 to 4. Attribute queries match on each
 * attribute's AttributeTable. The "Raw" check is cached in a resettable slot that ResetState
 * clears, while HasRawAttributeValue recomputes on every read. Several properties classify the
 * parameter by the kind of its Parent node.
 */
using System;
using System.Linq;

internal sealed partial class ParameterDeclaration : DeferredMember, IOwner, IAnnotatable, ContextBase, System.IEquatable<ContextBase>, IPersistenceListener, IFactory
{
    public readonly ItemList<AttributedSymbol>.ChildListSlot Attributes;
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference Modifiers;
    public readonly ReferenceNode.ClassReference<string>.AlwaysSetClassReference Name;
    public readonly ReferenceNode.EnumReference<ParameterMode> ParameterKind;
    public readonly ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference Type;

    private ResettableSlot<bool> hasRawAttribute;

    public bool HasRawAttribute
    {
        get
        {
            // Reads go through the slot: when it can be claimed, the uncached HasRawAttributeValue
            // is computed and stored; otherwise the stored flag is returned.
            if (hasRawAttribute.CanClaim)
            {
                hasRawAttribute.Set(HasRawAttributeValue, null);
            }

            return hasRawAttribute.Value;
        }
    }

    public LookupResult ParameterType
    {
        get { return Type.Target; }
    }

    public override int ChildCount
    {
        get { return 5; }
    }

    public bool HasRawAttributeValue
    {
        get { return Attributes.Any(attribute => attribute.AttributeTable.ValueEquals("Raw")); }
    }

    public bool IsTypeOrEnum
    {
        get
        {
            var parent = Parent;
            // True only for a BranchNode or CompositeNode parent; a null parent gives false.
            return parent is BranchNode || parent is CompositeNode;
        }
    }

    public bool IsDelegateBound
    {
        // Both conditions are needed: the parent must be a PairNode3, and this parameter must be
        // its Second, not merely any child.
        get { return Parent is PairNode3 && ((PairNode3)Parent).Second.IsSame(this); }
    }

    public bool IsAccessorBound
    {
        // Requires an IContainer parent whose aikf reports this parameter as a child.
        get { return Parent is IContainer && ((IContainer)Parent).aikf.ContainsChild(this); }
    }

    [Export]
    public Symbol Owner3
    {
        get
        {
            var owner = OwnerSymbol;
            if (owner == null)
            {
                // A missing OwnerSymbol is treated as an invalid state and throws through
                // ContextErrors.UnexpectedState rather than returning null.
                throw ContextErrors.UnexpectedState(this);
            }

            return owner;
        }
    }

    public ParameterDeclaration()
    {
        Attributes = new ItemList<AttributedSymbol>.ChildListSlot(this);
        Modifiers = new ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference(this);
        Name = new ReferenceNode.ClassReference<string>.AlwaysSetClassReference(this);
        ParameterKind = new ReferenceNode.EnumReference<ParameterMode>(this);
        Type = new ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference(this, new ReferenceSelector<LookupResult, DeclarationBase>(FilterQueries.EnumerateItems));
    }

    public ParameterDeclaration(LookupResult type, string name) : this()
    {
        // Fills the slots created by the parameterless constructor, which must run first to
        // allocate them; ParameterKind is set to its default mode explicitly.
        Type.Target = type;
        Name.Target = name;
        ParameterKind.StoredValue = default(ParameterMode);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override void ResetState()
    {
        base.ResetState();
        hasRawAttribute.Reset(null);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
                return Attributes;
            case 1:
                return Modifiers;
            case 2:
                return Name;
            case 3:
                return ParameterKind;
            case 4:
                return Type;
            default:
                return null;
        }
    }

    public AttributedSymbol FindAttribute(string name)
    {
        return Attributes.FirstOrDefault(attribute => attribute.AttributeTable.ValueEquals(name));
    }

    public bool HasAttributeNamed(string name)
    {
        return Attributes.Any(attribute => attribute.AttributeTable.ValueEquals(name));
    }
}
