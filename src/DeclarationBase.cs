/*
 * Models a type declaration whose attributes, modifiers, name, implemented-types list and
 * NamespaceNode2 children live in reference slots. Derived facts such as the full name, method,
 * property and extension lists, partial parts and naming style are computed on demand into
 * ResettableSlot caches that ResetState resets together. Modifier flags are read from the stored
 * Modifiers value on every call. Hashing and equality both rest on FullName, which is built from
 * the containing names plus the simple name. Subclasses supply the kind, method and property
 * enumeration and the method search, and may supply a scope.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal abstract partial class DeclarationBase : DeferredMember, IDisplayNamed, ContextBase, System.IEquatable<ContextBase>, IPersistenceListener, IFactory, ArgumentInfo, IAnnotatable, ITypeDeclaration
{
    public readonly ItemList<AttributedSymbol>.ChildListSlot Attributes;
    public readonly ReferenceNode.SingleReference<FilterGroupNode>.NonCreatingSingleReference ImplementsList;
    public readonly ReferenceNode.EnumReference<Modifiers> Modifiers;
    public readonly ReferenceNode.ClassReference<string>.SetClassReference Name;
    public readonly ItemList<NamespaceNode2>.ChildListSlot ChildNodes;

    private ResettableSlot<ClassSymbol2> scope;
    private ResettableSlot<TypeSymbol2[]> properties;
    private ResettableSlot<Symbol[]> methods;
    private ResettableSlot<ClassSymbol3[]> fields;
    private ResettableSlot<Context> fullName;
    private ResettableSlot<bool> isPrerelease;
    private ResettableSlot<bool> hasEntryMethod;
    private ResettableSlot<bool> isSerialized;
    private ResettableSlot<NameProvider> namingStyle;
    private ResettableSlot<System.Guid> uniqueId;
    private ResettableSlot<DeclarationBase[]> partials;
    /// <summary>
    /// When set, this declaration is a secondary part of the declaration it points to; IsPartial,
    /// Primary and EnumeratePartials all read it.
    /// </summary>
    private DeclarationBase primary;

    [ar]
    public ClassSymbol2 Scope3
    {
        get
        {
            if (scope.CanClaim)
            {
                scope.Set(CreateScope(), null);
            }

            return scope.Value;
        }
    }

    public abstract SymbolKind TypeKind { get; }

    [Export]
    public TypeSymbol2[] Properties
    {
        get
        {
            if (properties.CanClaim)
            {
                properties.Set(EnumerateProperties().ToArray(), null);
            }

            return properties.Value;
        }
    }

    public abstract bool IsImplicit { get; }

    [Export]
    public Symbol[] Methods
    {
        get
        {
            if (methods.CanClaim)
            {
                methods.Set(EnumerateMethods().ToArray(), null);
            }

            return methods.Value;
        }
    }

    [Export]
    public ClassSymbol3[] Fields
    {
        get
        {
            if (fields.CanClaim)
            {
                // Fields is filled from EnumerateExtensions, so it holds static methods, drawn
                // from static types, whose first parameter is a This-mode parameter of this type.
                fields.Set(EnumerateExtensions().ToArray(), null);
            }

            return fields.Value;
        }
    }

    [Export]
    public Context FullName
    {
        get
        {
            if (fullName.CanClaim)
            {
                fullName.Set(ComputeFullName(), null);
            }

            return fullName.Value;
        }
    }

    public bool IsAbstract
    {
        get { return Modifiers.StoredValue.HasFlag(global::Modifiers.Abstract); }
    }

    public override bool IsExported
    {
        get { return IsPublic; }
    }

    public bool IsMarkedSpecial
    {
        // Goes through IsDerivedFrom, so it is true only when the declaration found for the
        // attribute type name is this type itself.
        get { return IsDerivedFrom(WellKnownNames.AttributeType); }
    }

    public override bool IsPartial
    {
        get { return primary != null; }
    }

    public bool IsPrerelease
    {
        get
        {
            if (isPrerelease.CanClaim)
            {
                isPrerelease.Set(ComputeIsPrerelease(), null);
            }

            return isPrerelease.Value;
        }
    }

    public bool HasEntryMethod
    {
        get
        {
            if (hasEntryMethod.CanClaim)
            {
                hasEntryMethod.Set(ComputeHasEntryMethod(), null);
            }

            return hasEntryMethod.Value;
        }
    }

    public bool AllMethodsFlagged
    {
        get
        {
            // Example: a static type whose three methods are all IsDelegated gives true. A
            // non-static type gives false, and so does a static type with no methods, even though
            // All alone would say true for an empty array.
            if (!IsStatic)
            {
                return false;
            }

            var allMethods = Methods.ToArray();
            if (allMethods.Length == 0)
            {
                return false;
            }

            return allMethods.All(method => method.IsDelegated);
        }
    }

    public bool HasChildren
    {
        get { return ChildNodes.Count > 0; }
    }

    public bool IsInternal
    {
        get { return Modifiers.StoredValue.HasFlag(global::Modifiers.Internal); }
    }

    public bool IsSerialized
    {
        get
        {
            if (isSerialized.CanClaim)
            {
                isSerialized.Set(ComputeIsSerialized(), null);
            }

            return isSerialized.Value;
        }
    }

    public bool IsHiding
    {
        get { return Modifiers.StoredValue.HasFlag(global::Modifiers.New); }
    }

    public bool IsOverride
    {
        get { return Modifiers.StoredValue.HasFlag(global::Modifiers.Override); }
    }

    public bool IsProtected
    {
        get { return Modifiers.StoredValue.HasFlag(global::Modifiers.Protected); }
    }

    public bool IsPublic
    {
        get { return Modifiers.StoredValue.HasFlag(global::Modifiers.Public); }
    }

    public bool IsReadOnly
    {
        get { return Modifiers.StoredValue.HasFlag(global::Modifiers.Readonly); }
    }

    public bool IsSealed
    {
        get { return Modifiers.StoredValue.HasFlag(global::Modifiers.Sealed); }
    }

    public bool IsStatic
    {
        get { return Modifiers.StoredValue.HasFlag(global::Modifiers.Static); }
    }

    public bool IsVirtual
    {
        get { return Modifiers.StoredValue.HasFlag(global::Modifiers.Virtual); }
    }

    public bool IsVolatile
    {
        get { return Modifiers.StoredValue.HasFlag(global::Modifiers.Volatile); }
    }

    [Export]
    public NameSet ContainingType
    {
        get
        {
            // A null airt is an invalid state here and throws, whereas ComputeFullName and
            // EnumerateExtensions fall back instead.
            var containing = airt;
            if (containing == null)
            {
                throw ContextErrors.UnexpectedState(this);
            }

            return containing;
        }
    }

    [ar]
    public NameProvider NamingStyle
    {
        get
        {
            if (namingStyle.CanClaim)
            {
                namingStyle.Set(FindNamingStyle(), null);
            }

            return namingStyle.Value;
        }
    }

    public System.Guid UniqueId
    {
        get
        {
            if (uniqueId.CanClaim)
            {
                uniqueId.Set(MakeUniqueId(), null);
            }

            return uniqueId.Value;
        }
    }

    [Export]
    public DeclarationBase[] Partials
    {
        get
        {
            if (partials.CanClaim)
            {
                partials.Set(EnumeratePartials().ToArray(), null);
            }

            return partials.Value;
        }
    }

    [Export]
    public DeclarationBase Primary
    {
        get { return primary ?? this; }
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override bool IsComplete()
    {
        // Reading NamingStyle fills its cache through FindNamingStyle if needed, and a null style
        // keeps the declaration incomplete.
        return base.IsComplete() && NamingStyle != null;
    }

    public override void ResetState()
    {
        // Base state resets first, then all eleven cached slots; primary is left alone, so
        // IsPartial is unchanged by a reset.
        base.ResetState();
        scope.Reset(null);
        properties.Reset(null);
        methods.Reset(null);
        fields.Reset(null);
        fullName.Reset(null);
        isPrerelease.Reset(null);
        hasEntryMethod.Reset(null);
        isSerialized.Reset(null);
        namingStyle.Reset(null);
        uniqueId.Reset(null);
        partials.Reset(null);
    }

    public virtual LookupResult CreateTypeReference()
    {
        return new TypeReference(FullName);
    }

    public virtual IEnumerable<ClassSymbol3> FindMembers(string name, DeferredMember owner)
    {
        // Filters the extension list cached in Fields by exact name and by whether owner can
        // access each entry.
        return Fields.Where(field => field.Name.ValueEquals(name) && owner.CanAccess(field));
    }

    public AttributedSymbol FindAttribute(string name)
    {
        return Attributes.FirstOrDefault(attribute => attribute.AttributeTable.ValueEquals(name));
    }

    public sealed override int GetHashCode()
    {
        return FullName.GetHashCode();
    }

    [ar]
    public virtual Symbol FindUniqueMethod(Context name)
    {
        // Zero matches and several matches both give null, so an overloaded name never resolves
        // here.
        var found = FindMethods(name);
        if (found.Length == 1)
        {
            return found[0];
        }

        return null;
    }

    public virtual bool IsSameTypeAs(DeclarationBase other)
    {
        // Reference identity is tried before full-name equality; other must not be null, since its
        // FullName is read.
        if (this == other)
        {
            return true;
        }

        if (FullName == other.FullName)
        {
            return true;
        }

        return false;
    }

    public bool IsDerivedFrom(Context name)
    {
        // No base-type chain is walked. The result is true only when the declaration found for
        // name is this type, by reference or by full name; a null lookup gives false.
        var baseType = FindDeclaration(name);
        return baseType != null && IsSameTypeAs(baseType);
    }

    [Export]
    public abstract Symbol[] FindMethods(Context name = null, bool includeAll = false);

    public override void WriteTo(BinaryWriter writer, int version)
    {
        // The dependency collector is built and its RequiredTypes.akta read before the base writer
        // runs; the value read is discarded.
        var collector = new DependencyCollector(this, true); _ = collector.RequiredTypes.akta;
        base.WriteTo(writer, version);
    }

    protected DeclarationBase()
    {
        Attributes = new ItemList<AttributedSymbol>.ChildListSlot(this);
        Modifiers = new ReferenceNode.EnumReference<Modifiers>(this);
        ImplementsList = new ReferenceNode.SingleReference<FilterGroupNode>.NonCreatingSingleReference(this);
        Name = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
        ChildNodes = new ItemList<NamespaceNode2>.ChildListSlot(this);
    }

    /// <summary>
    /// Starts with IsDocumented false and adds one lv statement for each Info-severity type, each
    /// pointing at a TypeReference of that type's full name. All statements go into a single
    /// ListNode3 created on the first match. Example: A (Info), B (other), C (Info) yield one list
    /// with statements for A and C.
    /// </summary>
    private static ExceptionDocumentation BuildExceptionDocumentation(Signature signature)
    {
        var documentation = new ExceptionDocumentation();
        documentation.IsDocumented.StoredValue = false;
        ListNode3 list = null;
        foreach (DeclarationBase type in signature.Types)
        {
            if (signature.GetSeverity(type) != ThrowSeverity.Info)
            {
                continue;
            }

            if (list == null)
            {
                list = new ListNode3();
                documentation.Children.Add(list);
            }

            var statement = new lv();
            var leaf = new LeafNode();
            leaf.Reference.Target = new TypeReference(type.FullName);
            statement.Value.Target = leaf;
            list.Children.Add(statement);
        }

        if (documentation.Children.IsDefault)
        {
            documentation.IsDocumented.StoredValue = true;
        }

        return documentation;
    }

    protected virtual ClassSymbol2 CreateScope()
    {
        return null;
    }

    protected sealed override bool IsEqualTo(ContextBase other)
    {
        return FullName.Equals((other as DeclarationBase)?.FullName);
    }

    string IDisplayNamed.DisplayName
    {
        get { return Name.Target; }
    }

    /// <summary>
    /// Rewrites a reference so it names its resolved type by full name. Defaults pass through
    /// unchanged. Arrays recurse on their element and are reused when the element comes back
    /// unchanged. Anything else is kept only if it is a TypeReference already naming
    /// ResolvedType.FullName; otherwise a new TypeReference replaces it.
    /// </summary>
    private static LookupResult NormalizeTypeReference(LookupResult result)
    {
        if (result is Defaults defaults)
        {
            return defaults;
        }

        if (result is ArrayTypeReference array)
        {
            var element = NormalizeTypeReference(array.Element.Target);
            if (element == array.Element.Target)
            {
                return array;
            }
            else
            {
                return new ArrayTypeReference(element);
            }
        }

        return result is TypeReference reference && reference.Reference.Target == result.ResolvedType.FullName ? reference : new TypeReference(result.ResolvedType.FullName);
    }

    private IEnumerable<ClassSymbol3> EnumerateExtensions()
    {
        var containing = airt;
        if (containing == null)
        {
            yield break;
        }

        // Each distinct containing name is looked up through Body, only static declarations are
        // kept, and their methods are filtered by IsExtensionFor.
        foreach (var extension in containing.DistinctNames.SelectMany(FindDeclarations).Where(declaration => declaration.IsStatic).SelectMany(GetExtensionsIn))
        {
            yield return extension;
        }
    }

    private Context ComputeFullName()
    {
        var containing = airt;
        // Example: with no containing declaration, a Name of Inner becomes a global Context of
        // Inner alone. With containing Names Outer, Outer is concatenated with Inner and the
        // result is then made global.
        return containing == null ? ((Context)Name.Target).ToGlobal() : containing.Names.Target.Concat(Name.Target).ToGlobal();
    }

    protected abstract IEnumerable<Symbol> EnumerateMethods();

    protected abstract IEnumerable<TypeSymbol2> EnumerateProperties();

    private bool ComputeIsPrerelease()
    {
        return Attributes.Any(attribute => attribute.AttributeTable.ValueEquals("Beta"));
    }

    private bool ComputeHasEntryMethod()
    {
        // FindMethods runs with its defaults (no name, includeAll false); only instance methods
        // whose Root carries the WellKnownNames.NonSerializedName annotation count.
        return FindMethods().Any(method => !method.IsStatic && AnnotationExtensions.HasAnnotation(method.Root, WellKnownNames.NonSerializedName));
    }

    private bool ComputeIsSerialized()
    {
        // Reading UniqueId may compute and cache it via MakeUniqueId; a non-empty Guid settles the
        // answer before Methods is enumerated.
        if (UniqueId != Guid.Empty)
        {
            return true;
        }

        return Methods.Any(method => method.IsReferenced);
    }

    private IEnumerable<DeclarationBase> EnumeratePartials()
    {
        // A secondary part lists no partials. Otherwise the Body static members whose Primary is
        // this are gathered, which includes this declaration itself if it appears there.
        if (IsPartial)
        {
            return Enumerable.Empty<DeclarationBase>();
        }

        return Body.StaticMembers.Where(IsPartOfThis);
    }

    private IEnumerable<DeclarationBase> FindDeclarations(Context name)
    {
        return Body.FindDeclarations(name);
    }

    private IEnumerable<ClassSymbol3> GetExtensionsIn(DeclarationBase type)
    {
        return type.Methods.OfType<ClassSymbol3>().Where(IsExtensionFor);
    }

    private bool IsExtensionFor(ClassSymbol3 method)
    {
        // A method qualifies only when it is static, has a non-empty MemberSet whose first entry
        // is a This-mode parameter resolving to this very instance, and is accessible from here.
        // The Count check stops index 0 from being read on an empty set.
        return method.IsStatic && method.MemberSet.Count > 0 && method.MemberSet[0].ParameterKind.StoredValue == ParameterMode.This && method.MemberSet[0].Type.Target.ResolvedType == this && CanAccess(method);
    }

    private bool IsPartOfThis(DeclarationBase other)
    {
        return other.Primary == this;
    }
}
