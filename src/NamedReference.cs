/*
 * Resolves a member by name on the qualifier's return type. That type is first instantiated with
 * Arguments when they are present. Matching methods come first, then matching members, and all of
 * them feed Owner, the overload list and the fallback. Visibility is derived from the owner's
 * scope and the symbol's export, import and member flags.
 */
using System.Collections.Generic;

/// <summary>
/// Member access by name on a qualifier, with optional type arguments applied to the qualifier's
/// type before lookup, and a called member's own type arguments (c.Make&lt;Calc&gt;()).
/// </summary>
internal sealed partial class NamedReference : CallableSymbol
{
	public readonly ReferenceNode.MultiReference<string, Symbol>.MultiReferenceBase.CountedMultiReference namedMembers;

	public readonly ItemList<LookupResult>.ChildListSlot Arguments;

	public readonly ItemList<LookupResult>.ChildListSlot MemberArguments;

	public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Qualifier;

	public override int Kind => 3;

	/// <summary>
	/// Definite only when the qualifier is definite and the resolved item is an EmptyMember.
	/// </summary>
	public override bool IsDefinite => Qualifier.Target.IsDefinite && namedMembers.RequiredItem is EmptyMember;

	public override ExprKind Visibility
	{
		get
		{
			IOwner owner = Owner2;
			if (owner == null)
			{
				return ExprKind.None;
			}
			// For a non-exported symbol in a local scope, only the Marshal annotation on the
			// owner's root decides between Marshalled and None.
			if (TypeTestExtensions.IsLocalScope(owner) && !IsExported)
			{
				if (!AnnotationExtensions.HasAnnotation(((ValueNode2)owner).Root, WellKnownNames.MarshalName))
				{
					return ExprKind.None;
				}
				return ExprKind.Marshalled;
			}
			if (!owner.IsAccessible)
			{
				return ExprKind.None;
			}
			if (IsExported)
			{
				return ExprKind.Exported;
			}
			// In an owner scope the result is Local only for a plain reference: not imported, not
			// a member, not a delegate site. Every other path ends in None.
			if (TypeTestExtensions.IsOwnerScope(owner))
			{
				if (!IsImported && !IsMember && !IsDelegateSite)
				{
					return ExprKind.Local;
				}
				return ExprKind.None;
			}
			return ExprKind.None;
		}
	}

	public override LiteralKind Category => LiteralKind.None;

	/// <summary>
	/// Arity is inherited from the qualifier, not counted from the named members.
	/// </summary>
	public override int Arity => Qualifier.Target.Arity;

	public NamedReference()
	{
		Qualifier = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
		namedMembers = new ReferenceNode.MultiReference<string, Symbol>.MultiReferenceBase.CountedMultiReference(this, new ReferenceSelector<string, Symbol>(ResolveNamedMembers));
		Arguments = new ItemList<LookupResult>.ChildListSlot(this);
		MemberArguments = new ItemList<LookupResult>.ChildListSlot(this);
	}

	public override void Accept(ICodeModelVisitor visitor, object data = null)
	{
		base.Accept(visitor, data);
		visitor.Visit(this, data);
	}

	public override Child GetChild(int index)
	{
		switch (index)
		{
			case 0:
				return namedMembers;
			case 1:
				return Arguments;
			case 2:
				return Qualifier;
			case 3:
				return MemberArguments;
			default:
				return null;
		}
	}

	public override Expression2 GetFallback()
	{
		// A null fallback from the qualifier propagates. Otherwise it is wrapped with the name
		// target as its context.
		Expression2 fallback = Qualifier.Target.GetFallback();
		if (fallback == null)
		{
			return null;
		}
		return new TypedExpression(fallback, (Context)namedMembers.Target);
	}

	protected override IOwner ComputeOwner()
	{
		// The owner is whichever resolved item is an IOwner, or null when none is resolved.
		return namedMembers.OptionalItem as IOwner;
	}

	protected override IEnumerable<IContainer> EnumerateOverloads()
	{
		foreach (Symbol member in namedMembers.Items)
		{
			// Only ClassSymbol3 members count as overloads, and ConstructorInitializer instances
			// are excluded even though they match that type.
			if (member is ClassSymbol3 classSymbol && !(member is ConstructorInitializer))
			{
				yield return classSymbol;
			}
		}
	}

	private IEnumerable<Symbol> ResolveNamedMembers(ContextBase context, string name)
	{
		// Each missing link (qualifier, return type, resolved type, or a failed instantiation)
		// ends the enumeration with no results rather than throwing.
		CallableSymbol qualifier = Qualifier.RawValue;
		if (qualifier == null)
		{
			yield break;
		}
		LookupResult result = qualifier.ReturnType;
		if (result == null)
		{
			yield break;
		}
		DeclarationBase declaration = result.ResolvedType;
		if (declaration == null)
		{
			yield break;
		}
		if (Arguments.IsNotDefault)
		{
			// Type arguments are applied before lookup, so members are searched on the
			// instantiated declaration.
			declaration = declaration.Instantiate(Body, Arguments);
			if (declaration == null)
			{
				yield break;
			}
		}
		// Methods are yielded before members, so callers reading the first item see a method
		// whenever one matches.
		foreach (Symbol member in declaration.FindMethods((Context)namedMembers.Target, false))
		{
			yield return member;
		}
		foreach (ClassSymbol3 member in declaration.FindMembers(namedMembers.Target, this))
		{
			yield return member;
		}
	}
}
