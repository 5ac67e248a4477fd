/*
 * Defines the node types of a filter tree, each exposing its fields as numbered child slots
 * through ChildCount and GetChild, where the switch order is the slot order and any index past the
 * last slot gives null. Accept hands a node to an ICodeModelVisitor. FilterNodeBase subclasses
 * call base.Accept first, so the visitor gets the node once typed as FilterNodeBase and then again
 * under its own type. Some ResolveChild overrides drop slots when mode is 2. ContextNode reads its
 * value from the ScopeNode that must be its parent.
 */
using System.Linq;

internal sealed class TextFilterNode : FilterNodeBase
{
    public readonly ReferenceNode.ClassReference<string>.SetClassReference Text;

    public override int ChildCount => 1;

    public TextFilterNode()
    {
        Text = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
    }

    /// <summary>
    /// Calls base.Accept first, where this is statically FilterNodeBase, so the visitor receives
    /// the general overload before the TextFilterNode one; swapping the two lines changes the order
    /// visitors observe.
    /// </summary>
    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        base.Accept(visitor, context);
        visitor.Visit(this, context);
    }

    /// <summary>
    /// Slot 0 is the only child, matching ChildCount of 1; any other index, negative ones included,
    /// yields null.
    /// </summary>
    public override Child GetChild(int index)
    {
        return index == 0 ? Text : null;
    }
}

internal sealed class ItemListNode : FilterNodeBase
{
    public readonly ReferenceNode.SingleReference<Statement3>.NullableSingleReference Items;

    public override int ChildCount => 1;

    public ItemListNode()
    {
        Items = new ReferenceNode.SingleReference<Statement3>.NullableSingleReference(this);
    }

    /// <summary>
    /// Same two-step dispatch as TextFilterNode: first the FilterNodeBase visit, then the
    /// ItemListNode one.
    /// </summary>
    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        base.Accept(visitor, context);
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? Items : null;
    }
}

internal sealed partial class FilterGroupNode : DeferredMember
{
    /// <summary>
    /// Six slots held in GetChild order 0 to 5: Members, NamedItems, Primary, Pair, Types,
    /// Secondary. Adding a slot means updating ChildCount, GetChild and IsUnset together.
    /// </summary>
    public readonly ItemList<MemberSourceNode>.ChildListSlot Members;
    public readonly ItemList<NamedItemNode>.ChildListSlot NamedItems;
    public readonly ItemList<SingleChildNode>.ChildListSlot Primary;
    public readonly ReferenceNode.SingleReference<PairNode>.NonCreatingSingleReference Pair;
    public readonly ItemList<TypeLookupNode>.ChildListSlot Types;
    public readonly ItemList<SingleChildNode>.ChildListSlot Secondary;

    public override int ChildCount => 6;

    /// <summary>
    /// True only when every list is empty and Pair holds its default, so a single entry in any of
    /// the six slots makes the group count as set.
    /// </summary>
    public bool IsUnset
    {
        get
        {
            return Secondary.Count == 0 && Primary.Count == 0 && NamedItems.Count == 0 && Pair.IsDefault && Members.Count == 0 && Types.Count == 0;
        }
    }

    public FilterGroupNode()
    {
        Members = new ItemList<MemberSourceNode>.ChildListSlot(this);
        NamedItems = new ItemList<NamedItemNode>.ChildListSlot(this);
        Primary = new ItemList<SingleChildNode>.ChildListSlot(this);
        Pair = new ReferenceNode.SingleReference<PairNode>.NonCreatingSingleReference(this);
        Types = new ItemList<TypeLookupNode>.ChildListSlot(this);
        Secondary = new ItemList<SingleChildNode>.ChildListSlot(this);
    }

    /// <summary>
    /// There is no base call, so the visitor gets exactly one call, typed as FilterGroupNode.
    /// </summary>
    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0: return Members;
            case 1: return NamedItems;
            case 2: return Primary;
            case 3: return Pair;
            case 4: return Types;
            case 5: return Secondary;
            default: return null;
        }
    }

    /// <summary>
    /// Returns the first named item in list order whose NameLookup matches name, or null when none
    /// does; a later item with the same name is never reached.
    /// </summary>
    public NamedItemNode FindNamedItem(string name)
    {
        return NamedItems.FirstOrDefault(item => item.NameLookup.Matches(name));
    }

    /// <summary>
    /// With mode 2 only Members and NamedItems pass through and the other four slots resolve to
    /// null; any other mode passes every child unchanged. The mode is taken by ref but not changed
    /// here.
    /// </summary>
    protected override Child ResolveChild(Child child, ref int mode)
    {
        if (mode == 2)
        {
            if (child == Members || child == NamedItems)
                return child;
            return null;
        }
        return child;
    }
}

internal sealed class MemberSourceNode : DeferredMember
{
    /// <summary>
    /// Required multi-reference keyed by a Context, whose candidates come from
    /// FilterQueries.EnumerateMembers.
    /// </summary>
    public readonly ReferenceNode.MultiReference<Context, DeclarationBase>.MultiReferenceBase.RequiredMultiReference Members;
    public readonly ItemList<FilterNodeBase>.ChildListSlot Nested;

    public override int ChildCount => 2;

    public MemberSourceNode()
    {
        Members = new ReferenceNode.MultiReference<Context, DeclarationBase>.MultiReferenceBase.RequiredMultiReference(this, new ReferenceSelector<Context, DeclarationBase>(FilterQueries.EnumerateMembers));
        Nested = new ItemList<FilterNodeBase>.ChildListSlot(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0: return Members;
            case 1: return Nested;
            default: return null;
        }
    }

    /// <summary>
    /// In mode 2 the Nested list resolves to null while Members still passes; other modes keep both
    /// slots.
    /// </summary>
    protected override Child ResolveChild(Child child, ref int mode)
    {
        if (mode == 2 && child == Nested)
            return null;
        return child;
    }
}

internal sealed class TextStyleNode : FilterNodeBase
{
    /// <summary>
    /// Style is slot 0 and the wrapped filter node is slot 1.
    /// </summary>
    public readonly ReferenceNode.EnumReference<TextStyle> Style;
    public readonly ItemList<FilterNodeBase>.ChildSlot Child;

    public override int ChildCount => 2;

    public TextStyleNode()
    {
        Style = new ReferenceNode.EnumReference<TextStyle>(this);
        Child = new ItemList<FilterNodeBase>.ChildSlot(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        base.Accept(visitor, context);
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0: return Style;
            case 1: return Child;
            default: return null;
        }
    }
}

internal sealed class EmptyNode : FilterNodeBase
{
    /// <summary>
    /// Defines no child slots of its own, so this typed visitor dispatch is all that sets it apart
    /// from FilterNodeBase.
    /// </summary>
    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        base.Accept(visitor, context);
        visitor.Visit(this, context);
    }
}

internal sealed class ContextNode : DeferredMember
{
    public readonly ItemList<FilterNodeBase>.ChildSlot Scope2;

    public override int ChildCount => 1;

    /// <summary>
    /// Reads the ListStyle stored in the parent ScopeNode's ContextValue. The node keeps no value
    /// of its own, so reading it under any other parent, or with no parent at all, throws the error
    /// built by ContextErrors.MissingScope.
    /// </summary>
    public ListStyle Context
    {
        get
        {
            ScopeNode scope = Parent as ScopeNode;
            if (scope == null)
                throw ContextErrors.MissingScope(this);
            return scope.ContextValue.StoredValue;
        }
    }

    public ContextNode()
    {
        Scope2 = new ItemList<FilterNodeBase>.ChildSlot(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? Scope2 : null;
    }
}

internal sealed class ScopeNode : FilterNodeBase
{
    /// <summary>
    /// Child ContextNode slot; ContextNode.Context reads ContextValue back from this node through
    /// its Parent link.
    /// </summary>
    public readonly ItemList<ContextNode>.ChildSlot Contexts;
    public readonly ReferenceNode.EnumReference<ListStyle> ContextValue;

    public override int ChildCount => 2;

    public ScopeNode()
    {
        ContextValue = new ReferenceNode.EnumReference<ListStyle>(this);
        Contexts = new ItemList<ContextNode>.ChildSlot(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        base.Accept(visitor, context);
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0: return Contexts;
            case 1: return ContextValue;
            default: return null;
        }
    }
}

internal sealed class SingleChildNode : DeferredMember
{
    public readonly ItemList<FilterNodeBase>.ChildSlot Child;

    public override int ChildCount => 1;

    public SingleChildNode()
    {
        Child = new ItemList<FilterNodeBase>.ChildSlot(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? Child : null;
    }
}

internal sealed class NamedItemNode : DeferredMember
{
    public readonly ReferenceNode.SingleReference<ItemListNode>.NonCreatingSingleReference Key;
    /// <summary>
    /// Resolves names through FilterQueries.EnumerateByName; FilterGroupNode.FindNamedItem matches
    /// names against this reference.
    /// </summary>
    public readonly ReferenceNode.MultiReference<string, ParameterDeclaration>.MultiReferenceBase.RequiredMultiReference NameLookup;
    public readonly ItemList<FilterNodeBase>.ChildListSlot Child;

    public override int ChildCount => 3;

    public NamedItemNode()
    {
        Key = new ReferenceNode.SingleReference<ItemListNode>.NonCreatingSingleReference(this);
        NameLookup = new ReferenceNode.MultiReference<string, ParameterDeclaration>.MultiReferenceBase.RequiredMultiReference(this, new ReferenceSelector<string, ParameterDeclaration>(FilterQueries.EnumerateByName));
        Child = new ItemList<FilterNodeBase>.ChildListSlot(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0: return Key;
            case 1: return NameLookup;
            case 2: return Child;
            default: return null;
        }
    }

    /// <summary>
    /// Fills an unset NameLookup with the name "value" before base normalization runs, so an item
    /// written without a name behaves as if named value; a name that is already set is left alone.
    /// </summary>
    public override ContextBase Normalize()
    {
        if (NameLookup.IsDefault)
            NameLookup.Target = "value";
        return base.Normalize();
    }

    /// <summary>
    /// In mode 2 only Key and NameLookup survive and the Child list resolves to null; other modes
    /// keep all three slots.
    /// </summary>
    protected override Child ResolveChild(Child child, ref int mode)
    {
        if (mode == 2)
        {
            if (child == Key || child == NameLookup)
                return child;
            return null;
        }
        return child;
    }
}

internal sealed class NameLookupNode : FilterNodeBase
{
    /// <summary>
    /// The same EnumerateByName lookup as NamedItemNode.NameLookup, here as the node's only child.
    /// </summary>
    public readonly ReferenceNode.MultiReference<string, ParameterDeclaration>.MultiReferenceBase.RequiredMultiReference Lookup;

    public override int ChildCount => 1;

    public NameLookupNode()
    {
        Lookup = new ReferenceNode.MultiReference<string, ParameterDeclaration>.MultiReferenceBase.RequiredMultiReference(this, new ReferenceSelector<string, ParameterDeclaration>(FilterQueries.EnumerateByName));
    }

    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        base.Accept(visitor, context);
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? Lookup : null;
    }
}

internal sealed class PairNode : DeferredMember
{
    /// <summary>
    /// First is a non-creating reference to an ItemListNode and Second a single filter-node slot;
    /// FilterGroupNode.Pair refers to a node of this type.
    /// </summary>
    public readonly ReferenceNode.SingleReference<ItemListNode>.NonCreatingSingleReference First;
    public readonly ItemList<FilterNodeBase>.ChildSlot Second;

    public override int ChildCount => 2;

    public PairNode()
    {
        First = new ReferenceNode.SingleReference<ItemListNode>.NonCreatingSingleReference(this);
        Second = new ItemList<FilterNodeBase>.ChildSlot(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0: return First;
            case 1: return Second;
            default: return null;
        }
    }
}

internal sealed class TypeLookupNode : DeferredMember
{
    /// <summary>
    /// Resolves DeferredMember candidates through FilterQueries.EnumerateNodes, the same lookup
    /// that TypeFilterNode builds.
    /// </summary>
    public readonly ReferenceNode.MultiReference<Context, DeferredMember>.MultiReferenceBase.RequiredMultiReference Lookup;

    public override int ChildCount => 1;

    public TypeLookupNode()
    {
        Lookup = new ReferenceNode.MultiReference<Context, DeferredMember>.MultiReferenceBase.RequiredMultiReference(this, new ReferenceSelector<Context, DeferredMember>(FilterQueries.EnumerateNodes));
    }

    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? Lookup : null;
    }
}

internal sealed class TypeFilterNode : FilterNodeBase
{
    public readonly ReferenceNode.MultiReference<Context, DeferredMember>.MultiReferenceBase.RequiredMultiReference TypeFilter;

    public override int ChildCount => 1;

    public TypeFilterNode()
    {
        TypeFilter = new ReferenceNode.MultiReference<Context, DeferredMember>.MultiReferenceBase.RequiredMultiReference(this, new ReferenceSelector<Context, DeferredMember>(FilterQueries.EnumerateNodes));
    }

    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        base.Accept(visitor, context);
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? TypeFilter : null;
    }
}

internal sealed class SingleTextNode : FilterNodeBase
{
    public readonly ReferenceNode.ClassReference<string>.SetClassReference Text;

    public override int ChildCount => 1;

    public SingleTextNode()
    {
        Text = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
    }

    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        base.Accept(visitor, context);
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? Text : null;
    }
}

/// <summary>
/// Common base whose Accept performs the general FilterNodeBase visit; each subclass in this file
/// calls it before its own typed visit.
/// </summary>
internal abstract class FilterNodeBase : DeferredMember
{
    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        visitor.Visit(this, context);
    }
}

internal sealed class DefaultNode : FilterNodeBase
{
    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        base.Accept(visitor, context);
        visitor.Visit(this, context);
    }
}

internal sealed class TextNode3 : FilterNodeBase
{
    public readonly ReferenceNode.ClassReference<string>.SetClassReference Text;

    public override int ChildCount => 1;

    public TextNode3()
    {
        Text = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
    }

    public override void Accept(ICodeModelVisitor visitor, object context = null)
    {
        base.Accept(visitor, context);
        visitor.Visit(this, context);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? Text : null;
    }
}

internal sealed class ListNode2 : ContextHolder
{
    /// <summary>
    /// Derives from ContextHolder and has no Accept override. Slot 0 is the nullable ProjectId
    /// reference and slot 1 is the file-path pattern, which starts as null.
    /// </summary>
    public readonly ReferenceNode.SingleReference<ProjectId>.NullableSingleReference Items;
    public readonly ReferenceNode.ClassReference<FilePath>.SetClassReference Pattern;

    public override int ChildCount => 2;

    public ListNode2()
    {
        Items = new ReferenceNode.SingleReference<ProjectId>.NullableSingleReference(this);
        Pattern = new ReferenceNode.ClassReference<FilePath>.SetClassReference(this, null);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0: return Items;
            case 1: return Pattern;
            default: return null;
        }
    }
}
