/*
 * Defines code-model nodes: a member whose header, body and owner are built lazily, plus
 * statement, expression and declaration nodes built on shared base classes. Most nodes expose
 * their children by index through GetChild, with null past the last index. Accept usually runs the
 * base visit and then the visitor's overload for the concrete type. CollectDependencies reports
 * referenced declarations or sub-nodes to a ChildCollector. Lazily computed values sit in
 * ResettableSlot fields; they are computed on the first read while the slot can be claimed and are
 * cleared again by ResetState. FilterChild overrides drop some children when the pass number is 2.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal abstract partial class DeferredMember : VisitableNode, ExpressionNode
{
    /// <summary>
    /// Filled by CreateHeader on the first read of Header, and cleared by ResetState so the next
    /// read builds it again.
    /// </summary>
    private ResettableSlot<HeaderNode> header;

    private ResettableSlot<CoreTypeRegistry> body;

    private ResettableSlot<DeclarationBase> owner;

    /// <summary>
    /// Set to Point.Unknown by the constructor and changed only through SetScope.
    /// </summary>
    private Point scope;

    public HeaderNode Header
    {
        get
        {
            // The header is computed only while the slot can still be claimed; later reads return
            // the cached value, which may be null.
            if (header.CanClaim)
            {
                header.Set(CreateHeader(), null);
            }

            return header.Value;
        }
    }

    public CoreTypeRegistry Body
    {
        get
        {
            // Same lazy pattern as Header: CreateBody runs on first access and its result, null
            // included, is cached until ResetState.
            if (body.CanClaim)
            {
                body.Set(CreateBody(), null);
            }

            return body.Value;
        }
    }

    public Point Scope
    {
        get
        {
            return scope;
        }
    }

    [Export]
    public DeclarationBase RequiredOwner
    {
        get
        {
            // Owner may be null; this property turns that case into an internal error, so callers
            // such as FindBaseConstructor can use the result without checking it.
            var result = Owner;
            if (result == null)
            {
                throw ContextErrors.InternalError(this);
            }

            return result;
        }
    }

    [Nullable]
    public DeclarationBase Owner
    {
        get
        {
            // FindOwner runs only on the first read after construction or ResetState; a null
            // result is cached like any other value.
            if (owner.CanClaim)
            {
                owner.Set(FindOwner(), null);
            }

            return owner.Value;
        }
    }

    /// <summary>
    /// Reading Header and Body here forces their lazy creation, so a completeness check can run
    /// CreateHeader and CreateBody. If the header is null, Body is not read.
    /// </summary>
    public override bool IsComplete()
    {
        return Header != null && Body != null;
    }

    public override void ResetState()
    {
        // Base state is reset first; the three slots are then cleared, so the next read of Header,
        // Body or Owner computes a new value.
        base.ResetState();
        header.Reset(null);
        body.Reset(null);
        owner.Reset(null);
    }

    public override string ToSourceText()
    {
        var sw = new StringWriter();
        // The text is read from sw only after the using block has disposed the writer.
        using (var writer = new CSharpWriter(sw, null))
        {
            Accept(writer, null);
        }

        return sw.ToString();
    }

    protected DeferredMember()
    {
        scope = Point.Unknown;
    }

    internal void SetScope(ExpressionNode node)
    {
        // Takes the location of the given node; a null argument throws when Location is read.
        scope = node.Location;
    }
}

internal sealed class IdentifiedNode : Statement2
{
    /// <summary>
    /// Child 0 in GetChild; Name is child 1.
    /// </summary>
    public readonly ReferenceNode.EquatableValueReference<Guid> Identifier;

    public readonly ReferenceNode.ClassReference<string>.SetClassReference Name;

    public override int NodeKind
    {
        get
        {
            return 2;
        }
    }

    public IdentifiedNode() : base()
    {
        Identifier = new ReferenceNode.EquatableValueReference<Guid>(this);
        Name = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        // The base visit runs before the visitor's IdentifiedNode overload, so the base-type
        // handling comes first.
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
            {
                return Identifier;
            }

            case 1:
            {
                return Name;
            }

            default:
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Reports no dependencies, although the node holds an identifier and a name.
    /// </summary>
    public override void CollectDependencies(ChildCollector collector)
    {
    }
}

internal sealed partial class NamedNode : Statement2
{
    public readonly ReferenceNode.ClassReference<string>.SetClassReference Name;

    public override int NodeKind
    {
        get
        {
            return 1;
        }
    }

    public NamedNode() : base()
    {
        Name = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
    }

    public NamedNode(string name) : this()
    {
        // The parameterless constructor creates the Name reference first, so its target can be
        // assigned here.
        Name.Target = name;
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        ReferenceNode.ClassReference<string>.SetClassReference result;
        if (index == 0)
        {
            result = Name;
        }
        else
        {
            result = null;
        }

        return result;
    }

    public override void CollectDependencies(ChildCollector collector)
    {
        // Nothing is collected when there is no declared type or when its reference does not
        // resolve to a declaration.
        TypeReference type;
        if ((type = DeclaredType) == null)
        {
            return;
        }

        DeclarationBase declaration;
        if ((declaration = type.Reference.Resolved) == null)
        {
            return;
        }

        // The severity is Minor when the declaration's full name equals
        // WellKnownNames.OutOfMemoryType or the declaration carries the ValueName or
        // SerializableName annotation, and Major otherwise. For example, a resolved declaration
        // with only the SerializableName annotation is collected as Minor.
        collector.Collect(declaration, (declaration.FullName == WellKnownNames.OutOfMemoryType || AnnotationExtensions.HasAnnotation(declaration, WellKnownNames.ValueName) || AnnotationExtensions.HasAnnotation(declaration, WellKnownNames.SerializableName)) ? ThrowSeverity.Minor : ThrowSeverity.Major);
    }
}

/// <summary>
/// Unlike most nodes here, Accept calls only the visitor's HeaderNode overload and skips
/// base.Accept. Children are Signature, Modifiers and Parameters at indexes 0 to 2.
/// </summary>
internal sealed class HeaderNode : DeferredMember
{
    public readonly ReferenceNode.ClassReference<FilePath>.AlwaysSetClassReference Signature;

    public readonly ReferenceNode.SingleReference<NameSet>.NullableSingleReference Modifiers;

    public readonly ItemList<TypeOperand>.ChildListSlot Parameters;

    public override int NodeKind
    {
        get
        {
            return 3;
        }
    }

    public HeaderNode() : base()
    {
        Modifiers = new ReferenceNode.SingleReference<NameSet>.NullableSingleReference(this);
        Parameters = new ItemList<TypeOperand>.ChildListSlot(this);
        Signature = new ReferenceNode.ClassReference<FilePath>.AlwaysSetClassReference(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
            {
                return Signature;
            }

            case 1:
            {
                return Modifiers;
            }

            case 2:
            {
                return Parameters;
            }

            default:
            {
                return null;
            }
        }
    }

    protected override Child FilterChild(Child child, ref int pass)
    {
        // On pass 2 Signature is removed by returning null; every other child and pass is returned
        // unchanged. The ref pass is read but not changed here.
        if ((pass == 2) && child == Signature)
        {
            return null;
        }

        return child;
    }
}

internal sealed partial class TernaryOperation : CallableSymbol
{
    /// <summary>
    /// Condition, ThenPart and ElsePart are children 0, 1 and 2 in GetChild.
    /// </summary>
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Condition;

    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference ThenPart;

    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference ElsePart;

    public override int NodeKind
    {
        get
        {
            return 3;
        }
    }

    public override bool IsDefinite
    {
        get
        {
            // The operation counts as definite only when all three parts are definite.
            return Condition.Target.IsDefinite && ElsePart.Target.IsDefinite && ThenPart.Target.IsDefinite;
        }
    }

    public override LiteralKind Category
    {
        get
        {
            return LiteralKind.Conditional;
        }
    }

    public override int Arity
    {
        get
        {
            // Arity is the largest of the three parts' arities: condition 0, then 2 and else 1
            // give 2. BinaryOperation adds its operands' arities instead.
            return Math.Max(Math.Max(Condition.Target.Arity, ElsePart.Target.Arity), ThenPart.Target.Arity);
        }
    }

    public TernaryOperation() : base()
    {
        Condition = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
        ElsePart = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
        ThenPart = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
            {
                return Condition;
            }

            case 1:
            {
                return ThenPart;
            }

            case 2:
            {
                return ElsePart;
            }

            default:
            {
                return null;
            }
        }
    }

    public override void CollectDependencies(ChildCollector collector)
    {
        // All three parts are reported to the collector, with ElsePart before ThenPart.
        collector.Collect<CallableSymbol>(Condition);
        collector.Collect<CallableSymbol>(ElsePart);
        collector.Collect<CallableSymbol>(ThenPart);
    }
}

/// <summary>
/// A member that is fixed as static and readonly, cannot be overridden or delegated, and has no
/// type parameters. Its only own child is Arguments; the rest come from the base class.
/// </summary>
internal sealed class EmptyMember : Symbol
{
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Arguments;

    public override int NodeKind
    {
        get
        {
            return 6;
        }
    }

    public override bool IsDelegated
    {
        get
        {
            return false;
        }
    }

    public bool IsOverrideable
    {
        get
        {
            return false;
        }
    }

    public override bool IsReadonly
    {
        get
        {
            return true;
        }
    }

    public override bool IsStatic
    {
        get
        {
            return true;
        }
    }

    public override IEnumerable<ParameterDeclaration> TypeParameters
    {
        get
        {
            // An iterator that yields nothing, so callers get an empty sequence rather than null.
            yield break;
        }
    }

    public EmptyMember() : base()
    {
        Arguments = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            // Index 1 is the node's own Arguments reference; the other indexes return inherited
            // members.
            case 0:
            {
                return Attributes;
            }

            case 1:
            {
                return Arguments;
            }

            case 2:
            {
                return Declarations;
            }

            case 3:
            {
                return Scope4;
            }

            case 4:
            {
                return Modifiers;
            }

            case 5:
            {
                return Name;
            }

            default:
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Reports nothing, even when Arguments is set.
    /// </summary>
    public override void CollectDependencies(ChildCollector collector)
    {
    }

    protected override bool CanBeOverridden
    {
        get
        {
            return false;
        }
    }
}

/// <summary>
/// A constructor-like symbol with an initializer kind and base-call arguments. Its Caller is the
/// matching constructor in the owner's Scope3, found lazily by FindBaseConstructor.
/// </summary>
internal sealed class ConstructorInitializer : ClassSymbol3
{
    public readonly ReferenceNode.EnumReference<InitializerKind> Initializer;

    public readonly ItemList<CallableSymbol>.ChildListSlot BaseArguments;

    private readonly bool isContained;

    /// <summary>
    /// Unlike the DeferredMember slots, this slot passes the node itself to Set and Reset rather
    /// than null.
    /// </summary>
    private ResettableSlot<ConstructorInitializer> caller;

    public ConstructorInitializer Caller
    {
        get
        {
            if (caller.CanClaim)
            {
                // The search runs on the first read after construction or ResetState, and a null
                // result is cached as well.
                caller.Set(FindBaseConstructor(), this);
            }

            return caller.Value;
        }
    }

    public override int Kind
    {
        get
        {
            return 11;
        }
    }

    public override bool IsContained
    {
        get
        {
            // True when the local flag is set or the base class reports containment.
            return isContained || base.IsContained;
        }
    }

    public bool IsOverrideable
    {
        get
        {
            return false;
        }
    }

    public ConstructorInitializer() : base()
    {
        BaseArguments = new ItemList<CallableSymbol>.ChildListSlot(this);
        Initializer = new ReferenceNode.EnumReference<InitializerKind>(this);
        // The return type is set to the void type here and set again by Normalize.
        Scope4.Target = Defaults.VoidType;
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        // Visits through the ClassSymbol3 overload and then the ConstructorInitializer overload,
        // instead of calling base.Accept.
        visitor.Visit((ClassSymbol3)this, state);
        visitor.Visit(this, state);
    }

    public override void ResetState()
    {
        base.ResetState();
        // Base state is cleared first; clearing the caller slot makes the next Caller read search
        // again.
        caller.Reset(this);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
            {
                return Attributes;
            }

            case 1:
            {
                return Declarations;
            }

            case 2:
            {
                return Initializer;
            }

            case 3:
            {
                return BaseArguments;
            }

            case 4:
            {
                return Scope4;
            }

            case 5:
            {
                return Attributes2;
            }

            case 6:
            {
                return Modifiers;
            }

            case 7:
            {
                return Name;
            }

            case 8:
            {
                return FullName;
            }

            case 9:
            {
                return MemberSet;
            }

            case 10:
            {
                return TypeParameters2;
            }

            default:
            {
                return null;
            }
        }
    }

    public override void CollectDependencies(ChildCollector collector)
    {
        base.CollectDependencies(collector);
        // Reading Caller may start FindBaseConstructor, which throws through RequiredOwner when
        // there is no owner. When a caller is found, its dependencies are added to the same
        // collector.
        Caller?.CollectDependencies(collector);
    }

    public override ContextBase Normalize()
    {
        // Any return type assigned since construction is replaced by the void type before base
        // normalization runs.
        Scope4.Target = Defaults.VoidType;
        return base.Normalize();
    }

    protected override bool CanBeOverridden
    {
        get
        {
            return false;
        }
    }

    protected override Child FilterChild(Child child, ref int pass)
    {
        // On pass 2 both Initializer and BaseArguments are removed; everything else is returned
        // unchanged.
        if (pass == 2)
        {
            if (child == Initializer || child == BaseArguments)
            {
                return null;
            }
        }

        return child;
    }

    private ConstructorInitializer FindBaseConstructor()
    {
        // Without a Scope3 on the owner there is nothing to search, so no caller is found.
        ClassSymbol2 scope = RequiredOwner.Scope3;
        if (scope == null)
        {
            return null;
        }

        ConstructorInitializer result = null;
        // Only ConstructorInitializer members are considered. A candidate qualifies when its
        // MemberSet has as many entries as BaseArguments and every argument's return type is
        // compatible with the parameter type at the same index.
        foreach (Symbol member in scope.Methods)
        {
            var candidate = member as ConstructorInitializer;
            if (candidate != null
                && BaseArguments.Count == candidate.MemberSet.Count
                && !BaseArguments.Where((argument, index) => !argument.ReturnType.IsCompatibleWith(candidate.MemberSet[index].Type.Target)).Any())
            {
                InitializerKind kind = Initializer.StoredValue;
                // A match is kept only for the Implicit or Base initializer kinds; for any other
                // kind the method returns null. Example: arguments (int, string) against
                // candidates (int, string) and (int) leave only the first, because the second has
                // a different count.
                if (kind == InitializerKind.Implicit || kind == InitializerKind.Base)
                {
                    // A second qualifying candidate is treated as an internal error rather than
                    // resolved.
                    if (result != null)
                    {
                        throw ContextErrors.InternalError("ConstructorDeclaration.GetBaseConstructor() needs improvement!");
                    }

                    result = candidate;
                }
            }
        }

        return result;
    }
}

/// <summary>
/// Has no children of its own, accepts the visitor after its base, and reports no dependencies.
/// </summary>
internal sealed class EmptyNode3 : Statement2
{
    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override void CollectDependencies(ChildCollector collector)
    {
    }
}

internal sealed class ListNode3 : Statement2
{
    /// <summary>
    /// The statements of the list, exposed as child 0.
    /// </summary>
    public readonly ItemList<Statement2>.ChildListSlot Children;

    public override int NodeKind
    {
        get
        {
            return 1;
        }
    }

    public ListNode3() : base()
    {
        Children = new ItemList<Statement2>.ChildListSlot(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        ItemList<Statement2>.ChildListSlot result;
        if (index == 0)
        {
            result = Children;
        }
        else
        {
            result = null;
        }

        return result;
    }

    public override void CollectDependencies(ChildCollector collector)
    {
        // The inner collector is built from the outer one and gathers the dependencies of every
        // child statement.
        ChildCollector inner = new ChildCollector(collector);
        foreach (Statement2 child in Children)
        {
            inner.Collect(child);
        }

        // Every declaration in the inner result's Types is reported to the outer collector as
        // Minor, whatever severity it had inside the list.
        foreach (DeclarationBase declaration in inner.Collect().Types)
        {
            collector.Collect(declaration, ThrowSeverity.Minor);
        }
    }
}

internal sealed class LeafNode : CallableSymbol
{
    public readonly ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference Reference;

    public override int NodeKind
    {
        get
        {
            return 1;
        }
    }

    public override bool IsDefinite
    {
        get
        {
            return true;
        }
    }

    public override LiteralKind Category
    {
        get
        {
            return LiteralKind.None;
        }
    }

    public override int Arity
    {
        get
        {
            return 0;
        }
    }

    public LeafNode() : base()
    {
        // The reference selects declarations through FilterQueries.EnumerateItems; the same
        // selector is used by TypeSymbol3.lookup.
        Reference = new ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference(this, new ReferenceSelector<LookupResult, DeclarationBase>(FilterQueries.EnumerateItems));
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference result;
        if (index == 0)
        {
            result = Reference;
        }
        else
        {
            result = null;
        }

        return result;
    }

    public override void CollectDependencies(ChildCollector collector)
    {
    }

    protected override LookupResult ComputeReturnType()
    {
        // With the reference unset, the result is a new EmptyTypeReference owned by this node
        // instead of a default target.
        if (Reference.IsDefault)
        {
            return new EmptyTypeReference(this);
        }

        return Reference.Target;
    }
}

/// <summary>
/// A delegate-kind declaration that is also its own IContainer. The container Parameters map to the
/// modifiers list and ResultType maps to lookup, and there is no implicit parameter. Note that
/// modifiers, child 4, differs from the inherited Modifiers, child 2.
/// </summary>
internal sealed class TypeSymbol3 : DeclarationBase, IContainer, ArgumentInfo, IAnnotatable, ContextBase, IEquatable<ContextBase>, IPersistenceListener, IFactory
{
    public readonly ItemList<ParameterDeclaration>.ChildListSlot modifiers;

    public readonly ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference lookup;
    ItemList<ParameterDeclaration> IContainer.Parameters => modifiers;
    bool IContainer.HasImplicitParameter => false;
    ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase> IContainer.ResultType => lookup;

    public IContainer Container
    {
        get
        {
            // Always null, while AsContainer returns this node.
            return null;
        }
    }

    public override SymbolKind TypeKind
    {
        get
        {
            return SymbolKind.Delegate;
        }
    }

    public override int NodeKind
    {
        get
        {
            return 7;
        }
    }

    public ItemList<ParameterDeclaration> Modifiers2
    {
        get
        {
            return modifiers;
        }
    }

    public bool IsSealed2
    {
        get
        {
            return false;
        }
    }

    public bool IsPublic2
    {
        get
        {
            return true;
        }
    }

    public bool IsAccessible
    {
        get
        {
            return true;
        }
    }

    public bool IsStatic2
    {
        get
        {
            return false;
        }
    }

    public override bool IsImplicit
    {
        get
        {
            return false;
        }
    }

    public ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase> LookupMap
    {
        get
        {
            return lookup;
        }
    }

    public IContainer AsContainer
    {
        get
        {
            return this;
        }
    }

    public TypeSymbol3() : base()
    {
        lookup = new ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference(this, new ReferenceSelector<LookupResult, DeclarationBase>(FilterQueries.EnumerateItems));
        modifiers = new ItemList<ParameterDeclaration>.ChildListSlot(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
            {
                return Attributes;
            }

            case 1:
            {
                return ImplementsList;
            }

            case 2:
            {
                return Modifiers;
            }

            case 3:
            {
                return Name;
            }

            case 4:
            {
                return modifiers;
            }

            case 5:
            {
                return lookup;
            }

            case 6:
            {
                return ChildNodes;
            }

            default:
            {
                return null;
            }
        }
    }

    public override Symbol[] FindMethods(Context name = null, bool inherited = false)
    {
        // The declaration has no methods: this returns a new empty array for any arguments, and
        // both enumerations below yield nothing.
        return new Symbol[0];
    }

    protected override IEnumerable<Symbol> EnumerateMethods()
    {
        yield break;
    }

    protected override IEnumerable<TypeSymbol2> EnumerateProperties()
    {
        yield break;
    }
}

internal sealed class PairNode2 : Statement2
{
    /// <summary>
    /// Child 0; Expression is child 1. Both are reported as dependencies.
    /// </summary>
    public readonly ReferenceNode.SingleReference<Statement2>.NullableSingleReference Statement;

    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Expression;

    public override int NodeKind
    {
        get
        {
            return 2;
        }
    }

    public PairNode2() : base()
    {
        Expression = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
        Statement = new ReferenceNode.SingleReference<Statement2>.NullableSingleReference(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
            {
                return Statement;
            }

            case 1:
            {
                return Expression;
            }

            default:
            {
                return null;
            }
        }
    }

    public override void CollectDependencies(ChildCollector collector)
    {
        collector.Collect<CallableSymbol>(Expression);
        collector.Collect<Statement2>(Statement);
    }
}

internal sealed partial class BinaryOperation : CallableSymbol
{
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference LeftOperand;

    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference RightOperand;

    public override int NodeKind
    {
        get
        {
            return 2;
        }
    }

    public override bool IsDefinite
    {
        get
        {
            // Definite only when both operands are definite.
            return RightOperand.Target.IsDefinite && LeftOperand.Target.IsDefinite;
        }
    }

    public override ExprKind Visibility
    {
        get
        {
            // Only the right operand decides the None case. Otherwise the result is Variable when
            // this node is exported and Constant when it is not; the left operand is never
            // consulted.
            if (RightOperand.Target.Visibility == ExprKind.None)
            {
                return ExprKind.None;
            }

            if (IsExported)
            {
                return ExprKind.Variable;
            }

            return ExprKind.Constant;
        }
    }

    public override LiteralKind Category
    {
        get
        {
            return LiteralKind.None;
        }
    }

    public override int Arity
    {
        get
        {
            // Arity is the sum of both operands' arities: 1 and 2 give 3.
            return RightOperand.Target.Arity + LeftOperand.Target.Arity;
        }
    }

    public BinaryOperation() : base()
    {
        LeftOperand = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
        RightOperand = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
            {
                return LeftOperand;
            }

            case 1:
            {
                return RightOperand;
            }

            default:
            {
                return null;
            }
        }
    }

    public override void CollectDependencies(ChildCollector collector)
    {
        collector.Collect<CallableSymbol>(LeftOperand);
        collector.Collect<CallableSymbol>(RightOperand);
    }
}

/// <summary>
/// An implicit enum-kind declaration whose members are the ConstantExpression items held in
/// Overloads.
/// </summary>
internal sealed class OverloadSet2 : DeclarationBase
{
    public readonly ItemList<ConstantExpression>.ChildListSet Overloads;

    public override SymbolKind TypeKind
    {
        get
        {
            return SymbolKind.Enum;
        }
    }

    public override int NodeKind
    {
        get
        {
            return 6;
        }
    }

    public override bool IsImplicit
    {
        get
        {
            return true;
        }
    }

    public OverloadSet2() : base()
    {
        Overloads = new ItemList<ConstantExpression>.ChildListSet(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
            {
                return Attributes;
            }

            case 1:
            {
                return ImplementsList;
            }

            case 2:
            {
                return Overloads;
            }

            case 3:
            {
                return Modifiers;
            }

            case 4:
            {
                return Name;
            }

            case 5:
            {
                return ChildNodes;
            }

            default:
            {
                return null;
            }
        }
    }

    public override Symbol FindUniqueMethod(Context name)
    {
        // Returns the first overload whose name matches the name converted to a string, or null
        // when none matches.
        return Overloads.FirstOrDefault(overload => overload.Name.Matches((string)name));
    }

    public override Symbol[] FindMethods(Context name = null, bool inherited = false)
    {
        // Only single-segment names can match, so any other name gives Symbol.Empty. A null name
        // selects every overload; the inherited flag is not used.
        if (name != null && name.SegmentCount != 1)
        {
            return Symbol.Empty;
        }

        // The 6 is only the list's starting capacity; more matches grow it.
        var members = new List<Symbol>(6);
        members.AddRange(Overloads.Where(overload => name == null || overload.Name.Matches((string)name)));
        return members.ToArray();
    }

    public override ContextBase PropagateDefaults()
    {
        // Every overload with no Scope4 set gets a type reference built from this declaration's
        // name before base propagation. Overloads with an explicit Scope4 are left as they are.
        foreach (ConstantExpression overload in Overloads.Where(item => item.Scope4.IsDefault))
        {
            overload.Scope4.Target = new TypeReference((Context)Name.Target);
        }

        return base.PropagateDefaults();
    }

    protected override IEnumerable<Symbol> EnumerateMethods()
    {
        // Returns the Overloads collection itself, not a copy.
        return Overloads;
    }

    protected override IEnumerable<TypeSymbol2> EnumerateProperties()
    {
        // Yields no properties; the members of this declaration are exposed only as methods.
        yield break;
    }
}
