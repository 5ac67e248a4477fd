/// <summary>
/// Defines code-model nodes for a symbol tree: a parameterised member symbol (ClassSymbol3), a
/// named type reference that resolves to declarations and substitutes type arguments
/// (TypeReference), several callable symbols that wrap or combine other symbols (TypeArgument,
/// OverloadSet3, Forwarder), a name-set node (NameSet) and a static table of well-known names
/// (WellKnownNames). Most nodes expose their children by position through GetChild, run Accept by
/// calling the base first and then visitor.Visit, and report what they need to a ChildCollector in
/// CollectDependencies. Derived values that are costly to compute (a symbol's range, its override
/// flag, distinct names, the chosen constructor) are cached in ResettableSlot fields on first read,
/// and ResetState clears them so the next read recomputes from the current tree.
/// </summary>
internal class ClassSymbol3 : Symbol, IContainer, ArgumentInfo, IAnnotatable, ContextBase, System.IEquatable<ContextBase>, IPersistenceListener, IFactory {
    public readonly ReferenceNode.SingleReference<ExceptionDocumentation>.NullableSingleReference Attributes2;
    public readonly ReferenceNode.ClassReference<string>.AlwaysSetClassReference FullName;
    public readonly ItemList<ParameterDeclaration>.ChildListSlot MemberSet;
    public readonly ItemList<NamespaceNode2>.ChildListSlot TypeParameters2;
    /// <summary>
    /// Cache for Range, filled by ComputeRange on first read and cleared in ResetState.
    /// </summary>
    private ResettableSlot<Size2> rangeSlot;
    /// <summary>
    /// Cache for HasOverride, filled by ComputeHasOverride on first read and cleared in ResetState.
    /// </summary>
    private ResettableSlot<bool> hasOverrideSlot;
    /// <summary>
    /// Explicit IContainer members map the interface onto this class: MemberSet serves as the
    /// parameter list, IsDelegated as the implicit-parameter flag and Scope4 as the result type.
    /// </summary>
    ItemList<ParameterDeclaration> IContainer.Parameters => MemberSet;
    bool IContainer.HasImplicitParameter => IsDelegated;
    ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase> IContainer.ResultType => Scope4;
    /// <summary>
    /// The overridden member cast to IContainer; null when there is none or when it is not an
    /// IContainer.
    /// </summary>
    public IContainer BaseType {
        get {
            return this.OverriddenMember as IContainer;
        }
    }
    public override int Kind {
        get {
            return 9;
        }
    }
    /// <summary>
    /// Computed once when the slot can be claimed and then served from the cache until ResetState
    /// resets it, so tree edits made after the first read are not seen until then.
    /// </summary>
    public override Size2 Range {
        get {
            if (this.rangeSlot.CanClaim) {
                this.rangeSlot.Set(this.ComputeRange(), null);
            }
            return this.rangeSlot.Value;
        }
    }
    public ItemList<ParameterDeclaration> MemberCollection {
        get {
            return this.MemberSet;
        }
    }
    /// <summary>
    /// True only for a static symbol whose first MemberSet entry has ParameterKind This; the
    /// IsNotDefault check runs before the MemberSet[0] access.
    /// </summary>
    public override bool IsDelegated {
        get {
            return this.IsStatic && this.MemberSet.IsNotDefault && this.MemberSet[0].ParameterKind.Value == ParameterMode.This;
        }
    }
    public bool HasTypeParameters {
        get {
            return this.TypeParameters2.Count > 0;
        }
    }
    public bool HasName {
        get {
            return this.FullName.IsNotDefault;
        }
    }
    public bool HasOverride {
        get {
            if (this.hasOverrideSlot.CanClaim) {
                this.hasOverrideSlot.Set(this.ComputeHasOverride(), null);
            }
            return this.hasOverrideSlot.Value;
        }
    }
    public override System.Collections.Generic.IEnumerable<ParameterDeclaration> TypeParameters {
        get {
            return this.MemberSet;
        }
    }
    public ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase> Binding {
        get {
            return this.Scope4;
        }
    }
    /// <summary>
    /// The Root node cast to IContainer, or null when the root is not a container.
    /// </summary>
    public IContainer OuterType {
        get {
            return this.Root as IContainer;
        }
    }
    /// <summary>
    /// Every reference and list slot is created with this node as its owner.
    /// </summary>
    public ClassSymbol3() {
        this.Attributes2 = new ReferenceNode.SingleReference<ExceptionDocumentation>.NullableSingleReference(this);
        this.FullName = new ReferenceNode.ClassReference<string>.AlwaysSetClassReference(this);
        this.MemberSet = new ItemList<ParameterDeclaration>.ChildListSlot(this);
        this.TypeParameters2 = new ItemList<NamespaceNode2>.ChildListSlot(this);
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    /// <summary>
    /// Clears both cached values after the base state so Range and HasOverride are recomputed on
    /// their next read.
    /// </summary>
    public override void ResetState() {
        base.ResetState();
        this.rangeSlot.Reset(null);
        this.hasOverrideSlot.Reset(null);
    }
    /// <summary>
    /// Positions 0 to 8 map to fixed slots, mixing inherited members (Attributes, Declarations,
    /// Scope4, Modifiers, Name) with the ones declared here; any other index gives null, so callers
    /// walking children stop at the first null.
    /// </summary>
    public override Child GetChild(int index) {
        Child result;
        switch (index) {
            case 0:
            result = this.Attributes;
            break;
            case 1:
            result = this.Declarations;
            break;
            case 2:
            result = this.Scope4;
            break;
            case 3:
            result = this.Attributes2;
            break;
            case 4:
            result = this.Modifiers;
            break;
            case 5:
            result = this.Name;
            break;
            case 6:
            result = this.FullName;
            break;
            case 7:
            result = this.MemberSet;
            break;
            case 8:
            result = this.TypeParameters2;
            break;
            default:
            result = null;
            break;
        }
        return result;
    }
    public override void CollectDependencies(ChildCollector collector) {
        base.CollectDependencies(collector);
        // Only when the root carries this annotation is the TaggedType resolved from the body
        // added, and at Required severity.
        if (AnnotationExtensions.HasAnnotation<g>(Root)) {
            collector.Add(this.Body.Resolve(WellKnownNames.TaggedType, true), ThrowSeverity.Required);
        }
        // Attributes2 is always added, whether or not it is set.
        collector.Add(Attributes2);
    }
    /// <summary>
    /// Two symbols match only when both are ClassSymbol3 with the same name target, the same
    /// MemberSet count and pairwise matching parameter types; any other kind of symbol never
    /// matches.
    /// </summary>
    public override bool MatchesName(Symbol other) {
        ClassSymbol3 otherClass = other as ClassSymbol3;
        if (otherClass != null) {
            if (this.Name.Target != otherClass.Name.Target) {
                return false;
            }
            if (this.MemberSet.Count != otherClass.MemberSet.Count) {
                return false;
            }
            for (int i = 0; i < this.MemberSet.Count; i++) {
                LookupResult otherType = otherClass.MemberSet[i].Type.Target;
                if (!this.MemberSet[i].Type.Target.MatchesType(otherType)) {
                    return false;
                }
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Static or hiding symbols cannot be overridden.
    /// </summary>
    protected override bool CanBeOverridden {
        get {
            return !this.IsStatic && !this.IsHiding;
        }
    }
    /// <summary>
    /// Counts neighbouring symbols that share this name: before is counted down for each earlier
    /// one and after up for each later one, then the result holds this symbol's position in the run
    /// and the run length. Example: two earlier and one later same-named symbols give before = -2
    /// and after = 1, so Size2(2, 4).
    /// </summary>
    private Size2 ComputeRange() {
        int before = 0;
        int after = 0;
        Symbol current = this;
        // The walk stops at the first neighbour that is not a Symbol or has a different name, so
        // only a contiguous run of same-named siblings is counted.
        while ((current = ObjectTreeUtil.GetPrevious(current) as Symbol) != null && current.Name.Target == this.Name.Target) {
            before--;
        }
        current = this;
        while ((current = ObjectTreeUtil.GetNext(current) as Symbol) != null && current.Name.Target == this.Name.Target) {
            after++;
        }
        return new Size2(-before, after - before + 1);
    }
    /// <summary>
    /// count starts at -1 and each descendant Statement2 raises it to at least 0, or to 1 when that
    /// statement is an override, so the result is true only if some descendant statement is an
    /// override.
    /// </summary>
    private bool ComputeHasOverride() {
        int count = -1;
        ObjectTreeUtil.VisitDescendants<Statement2>(this, false, (Statement2 statement) => count = MathUtil.Max(count, statement.IsOverride ? 1 : 0));
        return count > 0;
    }
}
/// <summary>
/// A reference to a type by name; Reference resolves the name and Elements holds the type arguments
/// applied to it.
/// </summary>
internal sealed class TypeReference : LookupResult {
    public readonly ItemList<LookupResult>.ChildListSlot Elements;
    public readonly ReferenceNode.MultiReference<Context, DeclarationBase>.MultiReferenceBase.RequiredMultiReference Reference;
    /// <summary>
    /// Each read builds a new TypeReference, so callers never share or mutate a common instance.
    /// </summary>
    [Export]
    public static TypeReference ObjectType {
        get {
            return new TypeReference(WellKnownNames.ObjectName);
        }
    }
    [Export]
    public static TypeReference StringType {
        get {
            return new TypeReference(WellKnownNames.StringName);
        }
    }
    public override int Kind {
        get {
            return 2;
        }
    }
    /// <summary>
    /// Reference candidates come from EnumerateCandidates, so resolution already accounts for the
    /// type arguments in Elements.
    /// </summary>
    public TypeReference() {
        this.Reference = new ReferenceNode.MultiReference<Context, DeclarationBase>.MultiReferenceBase.RequiredMultiReference(this, new ReferenceSelector<Context, DeclarationBase>(this.EnumerateCandidates));
        this.Elements = new ItemList<LookupResult>.ChildListSlot(this);
    }
    public TypeReference(Context name) : this() {
        this.Reference.Target = name;
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    public override Child GetChild(int index) {
        Child result;
        switch (index) {
            case 0:
            result = this.Elements;
            break;
            case 1:
            result = this.Reference;
            break;
            default:
            result = null;
            break;
        }
        return result;
    }
    /// <summary>
    /// Returns null when the reference is unresolved. A member found through a base type is
    /// returned directly unless it is itself a type parameter; in that case the search continues
    /// with that parameter so it can be replaced by this reference's own type argument.
    /// </summary>
    public override LookupResult FindMember(NamespaceNode2 member) {
        DeclarationBase declaration;
        if ((declaration = this.Reference.OptionalItem) == null) {
            return null;
        }
        TypeSymbol2 typeSymbol = declaration as TypeSymbol2;
        if (typeSymbol != null) {
            // The first base type that finds the member decides the outcome; later base types are
            // not searched.
            foreach (TypeReference baseType in typeSymbol.BaseTypes) {
                LookupResult found;
                if ((found = baseType.FindMember(member)) != null) {
                    NamespaceNode2 parameter;
                    if ((parameter = found.TypeParameter) != null) {
                        member = parameter;
                        break;
                    }
                    return found;
                }
            }
        }
        // Type-argument substitution: when the member belongs to the declaration this reference
        // resolves to, the argument at the member's index is returned. Example: for a declaration
        // with parameters (A, B) and Elements [int, string], B at index 1 maps to string.
        if (this.Elements.Count > 0 && declaration == member.OwnerDeclaration) {
            return this.Elements[member.IndexInParent];
        }
        return null;
    }
    /// <summary>
    /// A type-parameter reference with a Class or Struct constraint is checked against reference or
    /// value types; every other case falls to the base check.
    /// </summary>
    public override bool SatisfiesConstraint(SymbolKind kind) {
        NamespaceNode2 parameter = this.TypeParameter;
        if (parameter != null) {
            switch (parameter.Kind.Value) {
                case ConstraintKind.Class:
                return LookupResult.Includes(kind, SymbolKind.ReferenceType);
                case ConstraintKind.Struct:
                return LookupResult.Includes(kind, SymbolKind.ValueType);
            }
        }
        return base.SatisfiesConstraint(kind);
    }
    /// <summary>
    /// Identical instances match at once without the base comparison.
    /// </summary>
    public override bool MatchesType(LookupResult other) {
        if (object.ReferenceEquals(other, this)) {
            return true;
        }
        return base.MatchesType(other);
    }
    public bool IsStructType() {
        return this.Reference.RequiredItem is StructDeclaration;
    }
    protected override DeclarationBase GetDeclaredType() {
        return this.Reference.OptionalItem;
    }
    /// <summary>
    /// Yields each member found for the name in context; when type arguments are present each
    /// candidate is instantiated with them first, and candidates whose instantiation returns null
    /// are skipped rather than offered.
    /// </summary>
    private System.Collections.Generic.IEnumerable<DeclarationBase> EnumerateCandidates(ContextBase context, Context name) {
        foreach (DeclarationBase candidate in FilterQueries.EnumerateMembers(context, name)) {
            if (this.Elements.IsNotDefault) {
                DeclarationBase instance = candidate.Instantiate(this.Body, this.Elements);
                if (instance == null) {
                    continue;
                }
                yield return instance;
            } else {
                yield return candidate;
            }
        }
    }
}
internal sealed partial class TypeArgument : CallableSymbol {
    /// <summary>
    /// The referenced member, resolved through FilterQueries.EnumerateNodes.
    /// </summary>
    public readonly ReferenceNode.MultiReference<Context, DeferredMember>.MultiReferenceBase.CountedMultiReference Argument;
    public readonly ItemList<LookupResult>.ChildListSlot Arguments;
    public override int Kind {
        get {
            return 1;
        }
    }
    /// <summary>
    /// Definite only when the argument resolves to a declaration or to an EmptyMember.
    /// </summary>
    public override bool IsDefinite {
        get {
            return this.Argument.RequiredItem is DeclarationBase || this.Argument.RequiredItem is EmptyMember;
        }
    }
    public override LiteralKind Category {
        get {
            return LiteralKind.None;
        }
    }
    public override int Arity {
        get {
            return 0;
        }
    }
    public TypeArgument() {
        this.Argument = new ReferenceNode.MultiReference<Context, DeferredMember>.MultiReferenceBase.CountedMultiReference(this, new ReferenceSelector<Context, DeferredMember>(FilterQueries.EnumerateNodes));
        this.Arguments = new ItemList<LookupResult>.ChildListSlot(this);
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    public override Child GetChild(int index) {
        Child result;
        if (index == 0) {
            result = this.Argument;
        } else if (index == 1) {
            result = this.Arguments;
        } else {
            result = null;
        }
        return result;
    }
    /// <summary>
    /// Nothing is collected when the argument is unresolved, or when it is a ClassSymbol3 and this
    /// node is a member or imported.
    /// </summary>
    public override void CollectDependencies(ChildCollector collector) {
        DeferredMember target;
        if ((target = this.Argument.OptionalItem) == null) {
            return;
        }
        if (target is ClassSymbol3) {
            if (this.IsMember || this.IsImported) {
                return;
            }
        }
        collector.Add(target);
    }
    /// <summary>
    /// Wraps the argument's raw target in a ChildSequence.
    /// </summary>
    public override Expression2 GetFallback() {
        return new ChildSequence(this.Argument.Target);
    }
    protected override IOwner ComputeOwner() {
        return this.Argument.OptionalItem as IOwner;
    }
    /// <summary>
    /// Collects the callable containers this argument could stand for: ClassSymbol3 items other
    /// than ConstructorInitializer directly, otherwise the declaration behind a parameter's type or
    /// an owner scope, kept only when it is a TypeSymbol3.
    /// </summary>
    protected override System.Collections.Generic.IEnumerable<IContainer> EnumerateOverloads() {
        foreach (DeferredMember item in this.Argument.Items) {
            if (item is ClassSymbol3 && !(item is ConstructorInitializer)) {
                yield return (ClassSymbol3)item;
                continue;
            }
            DeclarationBase declaration;
            // Items that are neither a parameter nor an owner scope leave declaration null, so the
            // type test below drops them.
            if (item is ParameterDeclaration) {
                declaration = ((ParameterDeclaration)item).Type.Target.Declaration;
            } else if (item is OwnerScope) {
                declaration = ((OwnerScope)item).Scope4.OptionalItem;
            } else {
                declaration = null;
            }
            if (declaration is TypeSymbol3) {
                yield return (TypeSymbol3)declaration;
            }
        }
    }
}
/// <summary>
/// Shared names and Context values used to look up well-known types and attributes during
/// resolution.
/// </summary>
internal static class WellKnownNames {
    /// <summary>
    /// Strips a trailing "Attribute" (9 characters) from the type name; for example
    /// ConstructorAttribute gives Constructor, and a name without that suffix is returned
    /// unchanged.
    /// </summary>
    public static string NameOf<T0>() where T0 : System.Attribute {
        string name = typeof(T0).Name;
        if (name.EndsWith("Attribute")) {
            name = name.Substring(0, name.Length - 9);
        }
        return name;
    }
    /// <summary>
    /// Static fields initialise in declaration order; each holds the short attribute name produced
    /// by NameOf.
    /// </summary>
    public static readonly string SerializableName = WellKnownNames.NameOf<g>();
    public static readonly string ObsoleteName = WellKnownNames.NameOf<h>();
    public static readonly string ExtensionName = WellKnownNames.NameOf<ak>();
    public static readonly string NonSerializedName = WellKnownNames.NameOf<ArrayCleanupAttribute>();
    public static readonly string InternalsName = WellKnownNames.NameOf<ReleaseHookAttribute>();
    public static readonly string ReferenceName = WellKnownNames.NameOf<ConstructorAttribute>();
    public static readonly string ConditionalName = WellKnownNames.NameOf<ApiIdAttribute>();
    public static readonly string ImportName = WellKnownNames.NameOf<BorrowedAttribute>();
    public static readonly string DebuggerName = WellKnownNames.NameOf<ah>();
    public static readonly string TypeForwardName = WellKnownNames.NameOf<SingletonAttribute>();
    public static readonly string ParamArrayName = WellKnownNames.NameOf<AllocatedAttribute>();
    public static readonly string MarshalName = WellKnownNames.NameOf<ConfigureAttribute>();
    public static readonly string ExportName = WellKnownNames.NameOf<ReleasesAttribute>();
    public static readonly string IteratorName = WellKnownNames.NameOf<i>();
    public static readonly string FlagsName = WellKnownNames.NameOf<ab>();
    public static readonly string ReadOnlyName = WellKnownNames.NameOf<SkipAttribute>();
    public static readonly string ValueName = WellKnownNames.NameOf<ad>();
    public static readonly string DynamicName = WellKnownNames.NameOf<HotPathAttribute>();
    public static readonly string AsyncName = WellKnownNames.NameOf<ExposedAttribute>();
    public static readonly string NullableName = WellKnownNames.NameOf<ExpressionAttribute>();
    /// <summary>
    /// Contexts built from CLR types via OfType or OfMember, plus names given as "::"-rooted
    /// strings cast to Context.
    /// </summary>
    public static readonly Context ZeroPointer = Context.OfMember<nint>("Zero");
    public static readonly Context DisposableType = Context.OfMember<System.IDisposable>();
    public static readonly Context ArrayType = Context.OfType<System.Array>();
    public static readonly Context AttributeType = Context.OfType<System.Attribute>();
    public static readonly Context BooleanType = Context.OfType<bool>();
    public static readonly Context CharType = Context.OfType<char>();
    public static readonly Context DoubleType = Context.OfType<double>();
    public static readonly Context ExceptionType = Context.OfType<System.Exception>();
    public static readonly Context TaggedType = Context.OfType<BadStateException>();
    public static readonly Context FloatType = Context.OfType<float>();
    public static readonly Context ComparableName = (Context)"::System.IComparable";
    public static readonly Context DisposableName = (Context)"::System.IDisposable";
    public static readonly Context EnumerableName = (Context)"::System.Collections.Generic.IEnumerable";
    public static readonly Context EnumeratorName = (Context)"::System.Collections.Generic.IEnumerator";
    public static readonly Context EquatableName = (Context)"::System.IEquatable";
    public static readonly Context IntType = Context.OfType<int>();
    public static readonly Context RType = Context.OfType<ConstructorAttribute>();
    public static readonly Context NintType = Context.OfType<nint>();
    public static readonly Context InvalidCastType = Context.OfType<System.InvalidCastException>();
    public static readonly Context AmuType = Context.OfType<ISerializable>();
    public static readonly Context TypeSerializerName = (Context)"::Tinman.Core.IO.Serialization.ITypeSerializer";
    public static readonly Context TypeSerializerExName = (Context)"::Tinman.Core.IO.Serialization.ITypeSerializerEx";
    public static readonly Context LongType = Context.OfType<long>();
    public static readonly Context NullReferenceType = Context.OfType<System.NullReferenceException>();
    public static readonly Context ObjectName = (Context)"::System.object";
    public static readonly Context OutOfMemoryType = Context.OfType<System.OutOfMemoryException>();
    public static readonly Context SByteType = Context.OfType<sbyte>();
    public static readonly Context ShortType = Context.OfType<short>();
    public static readonly Context StringName = (Context)"::System.string";
    public static readonly Context XhType = Context.OfType<ErrorInfo>();
    public static readonly Context VoidName = (Context)"::System.Void";
}
internal sealed partial class NameSet : DeferredMember, ITextSource, ContextBase, System.IEquatable<ContextBase>, IPersistenceListener, IFactory {
    /// <summary>
    /// The name or names this node stands for; Items holds the matching declarations.
    /// </summary>
    public readonly ReferenceNode.ClassReference<Context>.SetClassReference Names;
    public readonly ItemList<DeclarationBase>.ReferenceSlot Items;
    private ResettableSlot<Context[]> distinctNamesSlot;
    /// <summary>
    /// Distinct names from EnumerateNames, computed once into an array and cached until ResetState;
    /// duplicates are removed, keeping the first occurrence of each.
    /// </summary>
    [Export]
    public Context[] DistinctNames {
        get {
            if (this.distinctNamesSlot.CanClaim) {
                this.distinctNamesSlot.Set(System.Linq.Enumerable.ToArray<Context>(System.Linq.Enumerable.Distinct<Context>(this.EnumerateNames())), null);
            }
            return this.distinctNamesSlot.Value;
        }
    }
    public override int Kind {
        get {
            return 2;
        }
    }
    public NameSet() {
        this.Names = new ReferenceNode.ClassReference<Context>.SetClassReference(this, null);
        this.Items = new ItemList<DeclarationBase>.ReferenceSlot(this);
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        visitor.Visit(this, state);
    }
    public override void ResetState() {
        base.ResetState();
        this.distinctNamesSlot.Reset(null);
    }
    public override Child GetChild(int index) {
        Child result;
        switch (index) {
            case 0:
            result = this.Names;
            break;
            case 1:
            result = this.Items;
            break;
            default:
            result = null;
            break;
        }
        return result;
    }
    /// <summary>
    /// Canonicalises the stored name in place before base normalisation, and only when a name is
    /// set.
    /// </summary>
    public override ContextBase Normalize() {
        if (this.Names.IsNotDefault) {
            this.Names.Target = this.Names.Target.Canonicalize();
        }
        return base.Normalize();
    }
    /// <summary>
    /// Text is the stored Names target cast to string.
    /// </summary>
    string ITextSource.Text2 {
        get {
            return (string)this.Names.Target;
        }
    }
}
internal sealed partial class EmptyNode4 : ReferenceBase {
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    public EmptyNode4() {
    }
}
/// <summary>
/// A constructor call on a source type; Alternatives holds the argument symbols and Candidate the
/// chosen constructor.
/// </summary>
internal sealed class OverloadSet3 : CallableSymbol {
    public readonly ItemList<CallableSymbol>.ChildListSlot Alternatives;
    public readonly ReferenceNode.SingleReference<TypeReference>.NullableSingleReference Source;
    /// <summary>
    /// Cache for Candidate, owned by this node and cleared in ResetState.
    /// </summary>
    private ResettableSlot<ConstructorInitializer> candidateSlot;
    public override int Kind {
        get {
            return 2;
        }
    }
    /// <summary>
    /// Never definite, since the constructor is chosen from overloads at resolution time.
    /// </summary>
    public override bool IsDefinite {
        get {
            return false;
        }
    }
    public override ExprKind Visibility {
        get {
            // Invocable only when the source type's declaration has an entry method; an unset
            // source gives None.
            if (this.Source.IsDefault || !this.Source.Target.Declaration.HasEntryMethod) {
                return ExprKind.None;
            }
            return ExprKind.Invocation;
        }
    }
    public override LiteralKind Category {
        get {
            return LiteralKind.None;
        }
    }
    /// <summary>
    /// Sum of the alternatives' arities; for example alternatives of arity 1 and 2 give 3.
    /// </summary>
    public override int Arity {
        get {
            return System.Linq.Enumerable.Sum<CallableSymbol>(this.Alternatives, (CallableSymbol it) => it.Arity);
        }
    }
    /// <summary>
    /// Chosen by FindCandidate on first read and cached with this node as owner.
    /// </summary>
    public ConstructorInitializer Candidate {
        get {
            if (this.candidateSlot.CanClaim) {
                this.candidateSlot.Set(this.FindCandidate(), this);
            }
            return this.candidateSlot.Value;
        }
    }
    public OverloadSet3() {
        this.Source = new ReferenceNode.SingleReference<TypeReference>.NullableSingleReference(this);
        this.Alternatives = new ItemList<CallableSymbol>.ChildListSlot(this);
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    /// <summary>
    /// With no alternatives the node is valid without a candidate; otherwise a constructor must
    /// have been found.
    /// </summary>
    public override bool IsValid() {
        return base.IsValid() && (this.Alternatives.IsDefault || this.Candidate != null);
    }
    public override void ResetState() {
        base.ResetState();
        this.candidateSlot.Reset(this);
    }
    public override Child GetChild(int index) {
        Child result;
        switch (index) {
            case 0:
            result = this.Alternatives;
            break;
            case 1:
            result = this.Source;
            break;
            default:
            result = null;
            break;
        }
        return result;
    }
    public override void CollectDependencies(ChildCollector collector) {
        // A reference-type source also adds an optional dependency on the resolved
        // OutOfMemoryType.
        if (this.Source.Target.SatisfiesConstraint(SymbolKind.ReferenceType)) {
            collector.Add(this.Body.Resolve(WellKnownNames.OutOfMemoryType, true), ThrowSeverity.Optional);
        }
        collector.Add<CallableSymbol>(this.Alternatives);
        // The cast lets the chosen constructor, or null when none was found, be passed as a
        // dependency source.
        collector.Add((IDependencySource)this.Candidate);
    }
    /// <summary>
    /// An unset source gives an EmptyTypeReference owned by this node instead of null.
    /// </summary>
    protected override LookupResult ComputeReturnType() {
        if (this.Source.IsDefault) {
            return new EmptyTypeReference(this);
        }
        return this.Source.Target;
    }
    /// <summary>
    /// Returns null when the source reference does not resolve to a declaration.
    /// </summary>
    private ConstructorInitializer FindCandidate() {
        DeclarationBase declaration;
        if ((declaration = this.Source.Target.Reference.OptionalItem) != null) {
            // Keeps only the declaration's ConstructorInitializer methods; Enumerable.Cast then
            // needs each of them to be a ClassSymbol3, or it throws InvalidCastException.
            System.Collections.Generic.IEnumerable<ClassSymbol3> constructors = System.Linq.Enumerable.Cast<ClassSymbol3>(System.Linq.Enumerable.Where<Symbol>(declaration.Methods, (Symbol it) => it is ConstructorInitializer));
            // SelectBest is tried with true first and with false only if that finds nothing; a
            // result that is not a ConstructorInitializer becomes null.
            return (this.SelectBest(true, constructors, this.Alternatives) ?? this.SelectBest(false, constructors, this.Alternatives)) as ConstructorInitializer;
        }
        return null;
    }
}
/// <summary>
/// A callable that forwards definiteness, visibility, arity, fallback and return type to the
/// CallableSymbol in Target.
/// </summary>
internal sealed class Forwarder : CallableSymbol {
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Target;
    public override int Kind {
        get {
            return 1;
        }
    }
    public override bool IsDefinite {
        get {
            return this.Target.Target.IsDefinite;
        }
    }
    public override ExprKind Visibility {
        get {
            return this.Target.Target.Visibility;
        }
    }
    public override LiteralKind Category {
        get {
            return LiteralKind.None;
        }
    }
    public override int Arity {
        get {
            return this.Target.Target.Arity;
        }
    }
    public Forwarder() {
        this.Target = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    public override Child GetChild(int index) {
        Child result;
        if (index == 0) {
            result = this.Target;
        } else {
            result = null;
        }
        return result;
    }
    public override void CollectDependencies(ChildCollector collector) {
        collector.Add(Target);
    }
    /// <summary>
    /// A null fallback from the target stays null; otherwise it is wrapped in a UnaryExpression3.
    /// </summary>
    public override Expression2 GetFallback() {
        Expression2 fallback;
        if ((fallback = this.Target.Target.GetFallback()) == null) {
            return null;
        }
        return new UnaryExpression3(fallback);
    }
    /// <summary>
    /// An unset target gives an EmptyTypeReference instead of reading through the empty reference.
    /// </summary>
    protected override LookupResult ComputeReturnType() {
        if (this.Target.IsDefault) {
            return new EmptyTypeReference(this);
        }
        return this.Target.Target.ReturnType;
    }
}
