/*
 * Adds further nodes of the code model: a flag and a name set, an empty statement, two expressions
 * that forward definiteness, visibility and arity to an inner expression, and the class and type
 * symbols. TypeSymbol2 holds base types and attribute sections and keeps nested types and
 * implicitness in resettable caches that ResetState clears. Member and method lookups search the
 * type's own entries first and then its bases. EnumerateProperties adds the registry's object type
 * as an implicit base for class kinds. In every node, GetChild indices must stay aligned with
 * ChildCount.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed partial class BoolFlagNode : ReferenceBase
{
	public readonly ReferenceNode.EquatableValueReference<bool> Enabled;
	public override int ChildCount
	{
		get
		{
			return 1;
		}
	}
	public BoolFlagNode()
	{
		Enabled = new ReferenceNode.EquatableValueReference<bool>(this);
	}
	public override void Accept(ICodeModelVisitor visitor, object state = null)
	{
		base.Accept(visitor, state);
		visitor.Visit(this, state);
	}
	public override Child GetChild(int i)
	{
		if (i == 0)
		{
			return Enabled;
		}
		return null;
	}
}

/// <summary>
/// A statement with no slots of its own and no exceptions.
/// </summary>
internal sealed class EmptyNode2 : Statement2
{
	public EmptyNode2()
	{
	}
	public override void Accept(ICodeModelVisitor visitor, object state = null)
	{
		base.Accept(visitor, state);
		visitor.Visit(this, state);
	}
	public override void CollectExceptions(ChildCollector collector)
	{
	}
}

/// <summary>
/// Wraps Inner with a target type in Reference; definiteness, visibility and arity come from Inner,
/// and the return type is the referenced type.
/// </summary>
internal sealed class ReferenceExpression : CallableSymbol
{
	public readonly ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference Reference;
	public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Inner;
	public override int ChildCount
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
			return Inner.Target.IsDefinite;
		}
	}
	public override ExprKind Visibility
	{
		get
		{
			return Inner.Target.Visibility;
		}
	}
	public override LiteralKind Category
	{
		get
		{
			return LiteralKind.Unary;
		}
	}
	public override int Arity
	{
		get
		{
			return Inner.Target.Arity;
		}
	}
	public ReferenceExpression()
	{
		Reference = new ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference(this, new ReferenceSelector<LookupResult, DeclarationBase>(FilterQueries.EnumerateItems));
		Inner = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
	}
	public override void Accept(ICodeModelVisitor visitor, object state = null)
	{
		base.Accept(visitor, state);
		visitor.Visit(this, state);
	}
	public override Child GetChild(int i)
	{
		Child result;
		switch (i)
		{
		case 0:
			result = Reference;
			break;
		case 1:
			result = Inner;
			break;
		default:
			result = null;
			break;
		}
		return result;
	}
	public override void CollectExceptions(ChildCollector collector)
	{
		// When the target type satisfies the Interface constraint, an invalid-cast error is
		// recorded as a possible throw before Inner's exceptions are merged.
		if (Reference.Target.SatisfiesConstraint(SymbolKind.Interface))
		{
			collector.Add(Body.GetMembersOf(WellKnownNames.InvalidCastType, true), ThrowSeverity.Possible);
		}
		collector.Add(Inner);
	}
	protected override LookupResult ComputeReturnType()
	{
		// An unset Reference yields an empty type reference owned by this node.
		if (Reference.IsDefault)
		{
			return new EmptyTypeReference(this);
		}
		return Reference.Target;
	}
}

/// <summary>
/// Same shape as ReferenceExpression but categorised as Relational; it records no cast failure and
/// collects only Inner's exceptions.
/// </summary>
internal sealed class WrappedExpression : CallableSymbol
{
	public readonly ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference Reference;
	public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Inner;
	public override int ChildCount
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
			return Inner.Target.IsDefinite;
		}
	}
	public override ExprKind Visibility
	{
		get
		{
			return Inner.Target.Visibility;
		}
	}
	public override LiteralKind Category
	{
		get
		{
			return LiteralKind.Relational;
		}
	}
	public override int Arity
	{
		get
		{
			return Inner.Target.Arity;
		}
	}
	public WrappedExpression()
	{
		Inner = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
		Reference = new ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference(this, new ReferenceSelector<LookupResult, DeclarationBase>(FilterQueries.EnumerateItems));
	}
	public override void Accept(ICodeModelVisitor visitor, object state = null)
	{
		base.Accept(visitor, state);
		visitor.Visit(this, state);
	}
	public override Child GetChild(int i)
	{
		Child result;
		switch (i)
		{
		case 0:
			result = Reference;
			break;
		case 1:
			result = Inner;
			break;
		default:
			result = null;
			break;
		}
		return result;
	}
	public override void CollectExceptions(ChildCollector collector)
	{
		collector.Add(Inner);
	}
	protected override LookupResult ComputeReturnType()
	{
		if (Reference.IsDefault)
		{
			return new EmptyTypeReference(this);
		}
		return Reference.Target;
	}
}

internal sealed partial class NameHolder : ReferenceBase
{
	public readonly ReferenceNode.ClassReference<string>.SetClassReference Names;
	public override int ChildCount
	{
		get
		{
			return 1;
		}
	}
	public NameHolder()
	{
		Names = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
	}
	public override void Accept(ICodeModelVisitor visitor, object state = null)
	{
		base.Accept(visitor, state);
		visitor.Visit(this, state);
	}
	public override Child GetChild(int i)
	{
		if (i == 0)
		{
			return Names;
		}
		return null;
	}
}

internal sealed class ClassSymbol2 : TypeSymbol2
{
	public override int ChildCount
	{
		get
		{
			return 7;
		}
	}
	public ClassSymbol2()
	{
	}
	public override void Accept(ICodeModelVisitor visitor, object state = null)
	{
		base.Accept(visitor, state);
		visitor.Visit(this, state);
	}
	/// <summary>
	/// Indices 0 to 6 fix the child order that visitors and rewriters see, so adding a slot means
	/// changing both ChildCount and GetChild.
	/// </summary>
	public override Child GetChild(int i)
	{
		Child result;
		switch (i)
		{
		case 0:
			result = Attributes;
			break;
		case 1:
			result = BaseTypes;
			break;
		case 2:
			result = ImplementsList;
			break;
		case 3:
			result = Modifiers;
			break;
		case 4:
			result = Name;
			break;
		case 5:
			result = AttributeLists;
			break;
		case 6:
			result = ChildNodes;
			break;
		default:
			result = null;
			break;
		}
		return result;
	}
	protected override ClassSymbol2 CreateScope()
	{
		// The scope comes from the first base type only; it is null when there are no base types
		// or when the first one does not resolve to a ClassSymbol2.
		if (BaseTypes.IsDefault)
		{
			return null;
		}
		return BaseTypes[0].Reference.OptionalItem as ClassSymbol2;
	}
}

internal abstract partial class TypeSymbol2 : DeclarationBase
{
	public readonly ItemList<TypeReference>.ChildListSlot BaseTypes;
	public readonly ItemList<AttributeSection>.ChildListSlot AttributeLists;
	/// <summary>
	/// Holds the result of GetNestedTypes, filled on the first read of NestedTypes and cleared by
	/// ResetState.
	/// </summary>
	private ResettableSlot<TypeSymbol2[]> nestedTypes;
	private ResettableSlot<bool> isImplicit;
	public override SymbolKind TypeKind
	{
		get
		{
			// Checks run in this order, so the first test that holds wins; SimpleClass and Class
			// differ only in HasChildren.
			if (FullName == WellKnownNames.StringName)
			{
				return SymbolKind.String;
			}
			if (Primary.FullName == WellKnownNames.ArrayType)
			{
				return SymbolKind.Array;
			}
			if (this.IsDerivedFrom(WellKnownNames.ExceptionType))
			{
				return SymbolKind.Exception;
			}
			if (!HasChildren)
			{
				return SymbolKind.SimpleClass;
			}
			return SymbolKind.Class;
		}
	}
	public TypeSymbol2[] NestedTypes
	{
		get
		{
			if (nestedTypes.CanClaim)
			{
				nestedTypes.Set(this.GetNestedTypes().ToArray(), null);
			}
			return nestedTypes.Value;
		}
	}
	public override bool IsImplicit
	{
		get
		{
			if (isImplicit.CanClaim)
			{
				isImplicit.Set(ComputeIsImplicit(), null);
			}
			return isImplicit.Value;
		}
	}
	public int Arity
	{
		get
		{
			return ParseArity(FullName);
		}
	}
	protected TypeSymbol2()
	{
		BaseTypes = new ItemList<TypeReference>.ChildListSlot(this);
		AttributeLists = new ItemList<AttributeSection>.ChildListSlot(this);
	}
	public static int ParseArity(Context name)
	{
		return HashCodeCombiner.CombineString(name.ToString(), 0, true);
	}
	public override void Accept(ICodeModelVisitor visitor, object state = null)
	{
		base.Accept(visitor, state);
		visitor.Visit(this, state);
	}
	/// <summary>
	/// Clears both caches, so NestedTypes and IsImplicit are recomputed on their next read.
	/// </summary>
	public override void ResetState()
	{
		base.ResetState();
		nestedTypes.Reset(null);
		isImplicit.Reset(null);
	}
	/// <summary>
	/// Yields the base lookup's members first, then searches each type in Properties recursively;
	/// the same member can be yielded more than once across levels.
	/// </summary>
	public override IEnumerable<ClassSymbol3> FindMembers(string name, DeferredMember context)
	{
		foreach (ClassSymbol3 member in base.FindMembers(name, context))
		{
			yield return member;
		}
		foreach (TypeSymbol2 nested in Properties)
		{
			foreach (ClassSymbol3 member in nested.FindMembers(name, context))
			{
				yield return member;
			}
		}
	}
	/// <summary>
	/// The first signature item is the method name; after one slot per generic type parameter, the
	/// remaining items are parameter type texts. For example, [Foo, int, string] matches a
	/// non-generic Foo(int, string): the index runs from 1 to 3, which equals Count.
	/// </summary>
	public override Symbol[] FindMethods(Context signature = null, bool includeConstructors = false)
	{
		// An empty signature matches nothing, while a null signature matches every method of any
		// name.
		if (signature != null && signature.Count == 0)
		{
			return Symbol.Empty;
		}
		string name = signature == null ? null : signature[0];
		List<Symbol> result = new List<Symbol>();
		foreach (Symbol method in Methods)
		{
			if (!includeConstructors && method is ConstructorInitializer)
			{
				continue;
			}
			if (name != null && method.Name.Target != name)
			{
				continue;
			}
			ClassSymbol3 generic = method as ClassSymbol3;
			int offset = 1 + (generic != null ? generic.TypeParameters2.Count : 0);
			// Parameters are checked only when the signature goes beyond the name and generic
			// slots, so [Foo] alone matches every Foo overload.
			if (signature != null && signature.Count > offset)
			{
				int index = offset;
				bool mismatch = false;
				foreach (ParameterDeclaration parameter in method.TypeParameters)
				{
					if (index >= signature.Count || parameter.Type.Target.ToSourceText() != signature[index])
					{
						mismatch = true;
					}
					index++;
				}
				// Leftover signature entries beyond the parameters also count as a mismatch; for
				// example Foo(int) against [Foo, int, string] stops at index 2, not 3.
				mismatch |= index != signature.Count;
				if (mismatch)
				{
					continue;
				}
			}
			result.Add(method);
		}
		// An inherited method is added only if no collected method matches it by MatchesName, so
		// derived declarations hide base ones; base lookups never include constructors.
		for (int i = 0; i < BaseTypes.Count; i++)
		{
			DeclarationBase baseType = BaseTypes[i].Reference.OptionalItem;
			if (baseType != null)
			{
				foreach (Symbol inherited in baseType.FindMethods(signature, false))
				{
					if (!result.Exists(existing => existing.MatchesName(inherited)))
					{
						result.Add(inherited);
					}
				}
			}
		}
		return result.ToArray();
	}
	public override bool IsSameTypeAs(DeclarationBase other)
	{
		if (base.IsSameTypeAs(other))
		{
			return true;
		}
		// Against object, only Class and SimpleClass kinds count as the same type; String, Array
		// and Exception kinds return false without the base walk.
		if (other.FullName == WellKnownNames.ObjectName)
		{
			SymbolKind kind = TypeKind;
			return kind == SymbolKind.Class || kind == SymbolKind.SimpleClass;
		}
		// Otherwise each direct base declaration is checked recursively.
		for (int i = 0; i < BaseTypes.Count; i++)
		{
			DeclarationBase baseType = BaseTypes[i].Declaration;
			if (baseType != null && baseType.IsSameTypeAs(other))
			{
				return true;
			}
		}
		return false;
	}
	protected override IEnumerable<Symbol> EnumerateMethods()
	{
		// Methods are drawn from the attributes of every attribute section, flattened in section
		// order.
		return AttributeLists.SelectMany(section => section.Attributes);
	}
	protected override IEnumerable<TypeSymbol2> EnumerateProperties()
	{
		// Starts from the resolved base types and skips unresolved ones.
		List<TypeSymbol2> result = new List<TypeSymbol2>(12);
		result.AddRange(BaseTypes
			.Where(baseType => baseType.Reference.OptionalItem != null)
			.Select(baseType => (TypeSymbol2)baseType.Reference.OptionalItem));
		// Adds object as an implicit base for class kinds unless this type is object or object is
		// already listed; a class with no bases gets just object.
		if (FullName != WellKnownNames.ObjectName && result.All(type => type.FullName != WellKnownNames.ObjectName))
		{
			SymbolKind kind = TypeKind;
			if (kind == SymbolKind.SimpleClass || kind == SymbolKind.Class)
			{
				CoreTypeRegistry registry = Body;
				// Without a registry the implicit object base is left out rather than raising an
				// error.
				if (registry == null)
				{
					return result;
				}
				TypeSymbol2 objectType = (TypeSymbol2)registry.GetMembersOf(WellKnownNames.ObjectName, false);
				if (objectType == null)
				{
					// A registry that has no object type is treated as an invalid state.
					throw ContextErrors.InvalidState(this);
				}
				result.Add(objectType);
			}
		}
		return result;
	}
	private bool ComputeIsImplicit()
	{
		return this.IsDerivedFrom(WellKnownNames.AmuType);
	}
}
