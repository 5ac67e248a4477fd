/*
 * Base for named declarations. Attributes, declarations, modifiers and the name are held as child
 * references, and override chains, export status and referenced types are derived from them.
 * Derived values are computed lazily into ResettableSlot fields on first read and cleared together
 * by ResetState. OverriddenMember underlies Root, IsMarked and the chain walk in
 * CollectReferences, and Root in turn underlies IsExported. FindImplementation maps a member onto
 * the matching member of the owner's primary declaration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal abstract partial class Symbol : DeferredMember, IReferenceSource, ContextBase, IEquatable<ContextBase>, IPersistenceListener, IFactory, INamedNode, ArgumentInfo, IAnnotatable, ISymbolNode
{
	public readonly ItemList<AttributedSymbol>.ChildListSlot Attributes;

	public readonly ReferenceNode.SingleReference<FilterGroupNode>.NonCreatingSingleReference Declarations;

	public readonly ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference Scope4;

	public readonly ReferenceNode.EnumReference<Modifiers> Modifiers;

	public readonly ReferenceNode.ClassReference<string>.SetClassReference Name;

	/// <summary>
	/// Each slot caches one computed property: CanClaim gates the computation, and ResetState must
	/// reset every slot here, or a stale value survives the reset.
	/// </summary>
	private ResettableSlot<Symbol> overriddenMemberSlot;

	private ResettableSlot<Signature> referencesSlot;

	private ResettableSlot<Context> declaredTypeSlot;

	private ResettableSlot<bool> isMarkedSlot;

	private ResettableSlot<bool> isReferencedSlot;

	private ResettableSlot<bool> isPublicSlot;

	private ResettableSlot<Symbol> rootSlot;

	private ResettableSlot<Symbol> implementationSlot;

	internal static readonly Symbol[] Empty = new Symbol[0];

	public abstract bool IsDelegated { get; }

	[Export]
	public abstract IEnumerable<ParameterDeclaration> TypeParameters { get; }

	protected abstract bool CanBeOverridden { get; }

	[Computed]
	public Symbol OverriddenMember
	{
		get
		{
			if (overriddenMemberSlot.CanClaim)
			{
				overriddenMemberSlot.Set(FindOverriddenMember(), null);
			}
			return overriddenMemberSlot.Value;
		}
	}

	public Signature References
	{
		get
		{
			if (referencesSlot.CanClaim)
			{
				referencesSlot.Set(NodeExtensions.Collect(this), null);
			}
			return referencesSlot.Value;
		}
	}

	[Export]
	public Context DeclaredType
	{
		get
		{
			if (declaredTypeSlot.CanClaim)
			{
				declaredTypeSlot.Set(ComputeDeclaredType(), null);
			}
			return declaredTypeSlot.Value;
		}
	}

	public virtual Size2 Range => new Size2(0, 1);

	public bool IsConcrete => !IsAbstract;

	/// <summary>
	/// Top-level symbols, those owned by an AnnotatedNode, count as abstract even without the
	/// Abstract flag.
	/// </summary>
	public virtual bool IsAbstract => (Modifiers.StoredValue & global::Modifiers.Abstract) != 0 || IsTopLevel;

	public override bool IsVisibleOutside => IsPublic || IsProtected;

	public override bool IsContained => RequiredOwner.IsPartial;

	public virtual bool IsMarked
	{
		get
		{
			if (isMarkedSlot.CanClaim)
			{
				isMarkedSlot.Set(ComputeIsMarked(), null);
			}
			return isMarkedSlot.Value;
		}
	}

	public bool IsTopLevel => Owner is AnnotatedNode;

	public bool IsNested => Owner is StructDeclaration;

	public virtual bool IsInternal => (Modifiers.StoredValue & global::Modifiers.Internal) != 0;

	public bool IsExported
	{
		get
		{
			// Static members are never exported. Virtual, override and abstract members are
			// exported unless nested. Anything else inherits the answer from its root.
			if (IsStatic)
			{
				return false;
			}
			if (IsVirtual || IsOverride || IsAbstract)
			{
				return !IsNested;
			}
			// Root != this is tested first, so a plain root gets false here instead of recursing
			// into its own IsExported.
			return Root != this && !IsNested && Root.IsExported;
		}
	}

	public bool IsExposed
	{
		get
		{
			if (!IsExported)
			{
				return false;
			}
			if (IsSealed || RequiredOwner.IsSealed)
			{
				return true;
			}
			// For example, an exported override in an unsealed owner is not exposed, while the
			// same override in a sealed owner is.
			return IsConcrete && !IsVirtual && !IsOverride;
		}
	}

	public bool IsReferenced
	{
		get
		{
			if (isReferencedSlot.CanClaim)
			{
				isReferencedSlot.Set(ComputeIsReferenced(), null);
			}
			return isReferencedSlot.Value;
		}
	}

	public virtual bool IsHiding => (Modifiers.StoredValue & global::Modifiers.New) != 0;

	public virtual bool IsOverride => (Modifiers.StoredValue & global::Modifiers.Override) != 0;

	public virtual bool IsProtected => (Modifiers.StoredValue & global::Modifiers.Protected) != 0;

	public virtual bool IsPublic
	{
		get
		{
			if (isPublicSlot.CanClaim)
			{
				isPublicSlot.Set(ComputeIsPublic(), null);
			}
			return isPublicSlot.Value;
		}
	}

	public virtual bool IsReadonly => (Modifiers.StoredValue & global::Modifiers.Readonly) != 0;

	public bool IsRoot => Root == this;

	public virtual bool IsSealed => (Modifiers.StoredValue & global::Modifiers.Sealed) != 0;

	public virtual bool IsStatic => (Modifiers.StoredValue & global::Modifiers.Static) != 0;

	public virtual bool IsVirtual => (Modifiers.StoredValue & global::Modifiers.Virtual) != 0;

	public virtual bool IsVolatile => (Modifiers.StoredValue & global::Modifiers.Volatile) != 0;

	[Export]
	public Symbol Root
	{
		get
		{
			if (rootSlot.CanClaim)
			{
				rootSlot.Set(FindRoot(), null);
			}
			return rootSlot.Value;
		}
	}

	[Export]
	public Symbol Implementation
	{
		get
		{
			if (implementationSlot.CanClaim)
			{
				implementationSlot.Set(FindImplementation(), null);
			}
			return implementationSlot.Value;
		}
	}

	string INamedNode.Name => Name.Target;

	protected Symbol()
	{
		Attributes = new ItemList<AttributedSymbol>.ChildListSlot(this);
		Declarations = new ReferenceNode.SingleReference<FilterGroupNode>.NonCreatingSingleReference(this);
		Scope4 = new ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference(this, new ReferenceSelector<LookupResult, DeclarationBase>(FilterQueries.EnumerateItems));
		Modifiers = new ReferenceNode.EnumReference<Modifiers>(this);
		Name = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
	}

	public override void Accept(ICodeModelVisitor visitor, object data = null)
	{
		visitor.Visit(this, data);
	}

	public override void ResetState()
	{
		base.ResetState();
		overriddenMemberSlot.Reset(null);
		referencesSlot.Reset(null);
		declaredTypeSlot.Reset(null);
		isMarkedSlot.Reset(null);
		isReferencedSlot.Reset(null);
		isPublicSlot.Reset(null);
		rootSlot.Reset(null);
		implementationSlot.Reset(null);
	}

	public AttributedSymbol FindAttribute(string name)
	{
		return Attributes.FirstOrDefault(attribute => attribute.AttributeTable.Contains(name));
	}

	public override void CollectReferences(ChildCollector collector)
	{
		// Walks from this symbol up the override chain, reporting at each level the exception type
		// when that level is async-annotated, along with its declared sources.
		bool exposed = IsExposed;
		Symbol current = this;
		do
		{
			if (AnnotationExtensions.HasAnnotation(current, WellKnownNames.AsyncName))
			{
				collector.Add(Body.Resolve(WellKnownNames.ExceptionType, true), ThrowSeverity.Error);
			}
			// Declared sources count only at the root, or at a level whose owner is partial.
			if (current.Declarations.IsNotDefault && (current == Root || current.IsContained))
			{
				foreach (MemberSourceNode source in current.Declarations.Target.Members)
				{
					collector.Add(source.Members.OptionalItem, ThrowSeverity.Error);
				}
			}
			if (exposed)
			{
				// An exposed symbol stops after its own level and never visits what it overrides.
				break;
			}
			current = current.OverriddenMember;
		}
		while (current != null);
		if (IsExported && !exposed)
		{
			// Exported symbols that are not exposed also report the exception type, at Info
			// severity.
			collector.Add(Body.Resolve(WellKnownNames.ExceptionType, true), ThrowSeverity.Info);
		}
	}

	public override ContextBase Normalize()
	{
		if (Modifiers.IsDefault)
		{
			// A default Modifiers value is replaced with None before base normalization, so later
			// flag tests read a stored value.
			Modifiers.StoredValue = global::Modifiers.None;
		}
		return base.Normalize();
	}

	public virtual bool MatchesName(Symbol other)
	{
		return Name.Equals(other.Name);
	}

	private Symbol FindOverriddenMember()
	{
		if (IsStatic)
		{
			return null;
		}
		if (!CanBeOverridden)
		{
			return null;
		}
		DeclarationBase owner = Owner;
		if (owner == null)
		{
			return null;
		}
		// A breadth-first search over the owner's Properties and then their base types. Within a
		// round, the first non-static, overridable, same-name member other than this one wins. For
		// example, with Properties [A] and no match in A, A's base B is searched in the next
		// round.
		List<TypeSymbol2> pending = new List<TypeSymbol2>(owner.Properties);
		HashSet<TypeSymbol2> visited = new HashSet<TypeSymbol2>(pending);
		do
		{
			// The round is snapshotted because pending is cleared and refilled while it is being
			// iterated.
			TypeSymbol2[] types = pending.ToArray();
			pending.Clear();
			foreach (TypeSymbol2 type in types)
			{
				foreach (Symbol member in type.FindMethods((Context)Name.Target, false))
				{
					if (!member.IsStatic && (member.IsTopLevel || member.IsAbstract || member.IsVirtual || member.IsOverride) && member != this && MatchesName(member))
					{
						return member;
					}
				}
				foreach (object baseType in type.BaseTypes)
				{
					DeclarationBase declaration = ((TypeReference)baseType).Reference.OptionalItem;
					// Already-seen base types are skipped, so each type is queued at most once
					// across all rounds.
					if (declaration != null && visited.Add((TypeSymbol2)declaration))
					{
						pending.Add((TypeSymbol2)declaration);
					}
				}
			}
		}
		while (pending.Count > 0);
		return null;
	}

	private Context ComputeDeclaredType()
	{
		// The declared type is the owner's full name with this symbol's name appended.
		return RequiredOwner.FullName.Append(Name.Target).ToContext();
	}

	private bool ComputeIsMarked()
	{
		// Marked when the owner is prerelease or an Obsolete attribute is present. Otherwise the
		// answer comes from the overridden member, recursively up the chain.
		if (RequiredOwner.IsPrerelease)
		{
			return true;
		}
		if (Attributes.Any(attribute => attribute.AttributeTable.Contains(WellKnownNames.ObsoleteName)))
		{
			return true;
		}
		Symbol overridden = OverriddenMember;
		if (overridden != null)
		{
			return overridden.IsMarked;
		}
		return false;
	}

	private bool ComputeIsReferenced()
	{
		bool found = false;
		// The lambda only ever sets the flag, so visiting any IdentifiedNode makes the result
		// true.
		ObjectTreeUtil.ForEach<IdentifiedNode>(this, false, node => found = true);
		return found;
	}

	private bool ComputeIsPublic()
	{
		// Top-level symbols are public regardless of their modifiers.
		return (Modifiers.StoredValue & global::Modifiers.Public) != 0 || IsTopLevel;
	}

	private Symbol FindRoot()
	{
		Symbol current = this;
		// Follows OverriddenMember until it is null, so a symbol that overrides nothing is its own
		// root.
		while (true)
		{
			Symbol overridden = current.OverriddenMember;
			if (overridden == null)
			{
				break;
			}
			current = overridden;
		}
		return current;
	}

	private Symbol FindImplementation()
	{
		DeclarationBase primary = RequiredOwner.Primary;
		// An owner that is its own primary means this symbol is already the implementation.
		if (primary == RequiredOwner)
		{
			return this;
		}
		Symbol[] candidates = primary.Methods.Where(IsSameSignature).ToArray();
		if (candidates.Length == 0)
		{
			return null;
		}
		// A single same-name, same-count candidate is returned without comparing type parameters.
		if (candidates.Length == 1)
		{
			return candidates[0];
		}
		Symbol match = null;
		foreach (Symbol candidate in candidates)
		{
			using (IEnumerator<ParameterDeclaration> theirs = candidate.TypeParameters.GetEnumerator())
			using (IEnumerator<ParameterDeclaration> ours = TypeParameters.GetEnumerator())
			{
				bool hasTheirs;
				bool hasOurs;
				// The non-short-circuit & advances both enumerators every round, so each flag
				// shows whether its side ran out. IsSameSignature guarantees equal counts, so both
				// end together unless a mismatch intervenes.
				while ((hasTheirs = theirs.MoveNext()) & (hasOurs = ours.MoveNext()))
				{
					ParameterDeclaration theirParameter = theirs.Current;
					ParameterDeclaration ourParameter = ours.Current;
					DeclarationBase theirType = theirParameter.Type.RequiredItem;
					DeclarationBase ourType = ourParameter.Type.RequiredItem;
					NamespaceNode2 constraint = theirParameter.Type.Target.Constraint;
					if (constraint != null)
					{
						ConstraintKind kind = constraint.Kind.StoredValue;
						if (kind == ConstraintKind.Reference && !ourParameter.Type.Target.SatisfiesConstraint(SymbolKind.Class))
						{
							// Clearing hasTheirs while hasOurs is still true makes the flags
							// differ, so this candidate is skipped.
							hasTheirs = false;
							break;
						}
						if (kind == ConstraintKind.Value && !ourParameter.Type.Target.SatisfiesConstraint(SymbolKind.Struct))
						{
							hasTheirs = false;
							break;
						}
						// An unconstrained parameter typed as the object type accepts any of ours
						// that satisfies interface or struct, bypassing the type comparison below.
						if (kind == ConstraintKind.None && theirType.FullName == WellKnownNames.ObjectName && ourParameter.Type.Target.SatisfiesAny(new SymbolKind[] { SymbolKind.Interface, SymbolKind.Struct }))
						{
							continue;
						}
					}
					// Types match when their primaries share a full name or IsSameTypeAs holds.
					if (theirType.Primary.FullName != ourType.Primary.FullName && !ourType.IsSameTypeAs(theirType))
					{
						hasTheirs = false;
						break;
					}
				}
				if (hasTheirs != hasOurs)
				{
					continue;
				}
				// Later matches overwrite earlier ones. For example, if candidates X and Y both
				// pass, Y is returned.
				match = candidate;
			}
		}
		return match;
	}

	private bool IsSameSignature(Symbol other)
	{
		// Only the name and the number of type parameters are compared; parameter types are
		// checked later in FindImplementation.
		return other.Name.Equals(Name) && other.TypeParameters.Count() == TypeParameters.Count();
	}
}
