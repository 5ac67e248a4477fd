/*
 * Defines expression, type-reference and declaration nodes of a code model tree. Each node exposes
 * its slots through ChildCount and GetChild, which must agree: GetChild returns a slot for indices
 * 0 to ChildCount-1 and null for anything else. Accept runs the base visit before the node's own
 * Visit in every node here except AttributedSymbol, which runs only its own. Expression nodes
 * derive Arity, Visibility and Category from their child targets. CollectExceptions feeds child
 * slots and possible runtime throws into a collector, and ExceptionDocumentation turns a throw
 * signature into THROWS entries when it rewrites its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Attribute names in the table are looked up with the suffix Attribute appended, so a written name
/// resolves declarations carrying the longer name in the given scope.
/// </summary>
internal sealed class AttributedSymbol : DeferredMember
{
	public readonly ReferenceNode.MultiReference<string, DeclarationBase>.MultiReferenceBase.PresentMultiReference AttributeTable;
	public readonly ItemList<CallableSymbol>.ChildListSlot Members;
	public override int ChildCount
	{
		get
		{
			return 2;
		}
	}
	public AttributedSymbol()
	{
		// The selector is bound here, so every lookup through this table goes through
		// ResolveAttribute.
		AttributeTable = new ReferenceNode.MultiReference<string, DeclarationBase>.MultiReferenceBase.PresentMultiReference(this, new ReferenceSelector<string, DeclarationBase>(ResolveAttribute));
		Members = new ItemList<CallableSymbol>.ChildListSlot(this);
	}
	/// <summary>
	/// Does not call base.Accept, so only this node's own Visit overload runs.
	/// </summary>
	public override void Accept(ICodeModelVisitor visitor, object state = null)
	{
		visitor.Visit(this, state);
	}
	public override Child GetChild(int i)
	{
		Child result;
		switch (i)
		{
		case 0:
			result = AttributeTable;
			break;
		case 1:
			result = Members;
			break;
		default:
			result = null;
			break;
		}
		return result;
	}
	/// <summary>
	/// Appends Attribute before enumerating scope members; for example the name Obsolete is
	/// searched as ObsoleteAttribute. An empty result means no such declaration is in scope.
	/// </summary>
	private static IEnumerable<DeclarationBase> ResolveAttribute(ContextBase scope, string name)
	{
		return FilterQueries.EnumerateMembers(scope, (Context)(name + "Attribute"));
	}
}

internal sealed partial class CompositeExpression : CallableSymbol
{
	/// <summary>
	/// Optional receiver; when it is unset (IsDefault) it adds nothing to Arity.
	/// </summary>
	public readonly ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference Receiver;
	public readonly ItemList<CallableSymbol>.ChildListSlot Arguments;
	public readonly ReferenceNode.EquatableValueReference<int> Position;
	/// <summary>
	/// Resolved lookup result of the call; Visibility reads Result.Target.Declaration, so it must
	/// be resolved before Visibility is queried.
	/// </summary>
	public readonly ReferenceNode.SingleReference<LookupResult>.NullableSingleReference Result;
	public override int ChildCount
	{
		get
		{
			return 4;
		}
	}
	public override bool IsDefinite
	{
		get
		{
			return false;
		}
	}
	public override ExprKind Visibility
	{
		get
		{
			// Impure only when the resolved declaration has an entry method; otherwise the kind is
			// None.
			if (!Result.Target.Declaration.HasEntryMethod)
			{
				return ExprKind.None;
			}
			return ExprKind.Impure;
		}
	}
	public override LiteralKind Category
	{
		get
		{
			return LiteralKind.Primary;
		}
	}
	public override int Arity
	{
		get
		{
			// Adds the receiver's arity to the sum of argument arities; for example a receiver of
			// arity 1 with arguments of arity 0, 2 and 1 gives 1 + 3 = 4. An absent receiver adds
			// 0 and an empty argument list sums to 0.
			return (Receiver.IsDefault ? 0 : Receiver.Target.Arity) + Arguments.Sum(argument => argument.Arity);
		}
	}
	public CompositeExpression()
	{
		Arguments = new ItemList<CallableSymbol>.ChildListSlot(this);
		Receiver = new ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference(this);
		Position = new ReferenceNode.EquatableValueReference<int>(this);
		Result = new ReferenceNode.SingleReference<LookupResult>.NullableSingleReference(this);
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
			result = Receiver;
			break;
		case 1:
			result = Arguments;
			break;
		case 2:
			result = Position;
			break;
		case 3:
			result = Result;
			break;
		default:
			result = null;
			break;
		}
		return result;
	}
	public override void CollectExceptions(ChildCollector collector)
	{
		// Every composite records out-of-memory as a possible throw, then merges whatever the
		// receiver and the arguments can throw.
		collector.Add(Body.GetMembersOf(WellKnownNames.OutOfMemoryType, true), ThrowSeverity.Possible);
		collector.Add(Receiver);
		collector.Add(Arguments);
	}
}

/// <summary>
/// Array type reference whose equivalence is structural on the element type; the concrete
/// declaration is built by instantiating the Array declaration found in scope with Element as its
/// type argument.
/// </summary>
internal sealed class ArrayTypeReference : LookupResult
{
	/// <summary>
	/// Name used by CreateArrayType to look up the array declaration.
	/// </summary>
	private static readonly Context ArrayTypeName = (Context)"Array";
	public readonly ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference Element;
	public override int ChildCount
	{
		get
		{
			return 1;
		}
	}
	public ArrayTypeReference()
	{
		Element = new ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference(this, new ReferenceSelector<LookupResult, DeclarationBase>(FilterQueries.EnumerateItems));
	}
	/// <summary>
	/// this() must run first so that Element exists before its target is assigned.
	/// </summary>
	public ArrayTypeReference(LookupResult element) : this()
	{
		Element.Target = element;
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
			return Element;
		}
		return null;
	}
	/// <summary>
	/// For arrays, matching is the same as structural equivalence.
	/// </summary>
	public override bool Matches(LookupResult other)
	{
		return IsEquivalentTo(other);
	}
	public override bool IsEquivalentTo(LookupResult other)
	{
		if (ReferenceEquals(this, other))
		{
			return true;
		}
		ArrayTypeReference array = other as ArrayTypeReference;
		if (array == null)
		{
			return false;
		}
		// Recurses into element types, so int[][] equals int[][] but not int[]: the elements
		// compare as int[] against int, and int is not an ArrayTypeReference.
		return Element.Target.IsEquivalentTo(array.Element.Target);
	}
	/// <summary>
	/// A bare name is never equivalent to an array reference.
	/// </summary>
	public override bool IsEquivalentTo(Context other)
	{
		return false;
	}
	protected override DeclarationBase CreateArrayType()
	{
		// When the lookup yields no declaration, null is returned unchanged and callers must cope
		// with it.
		DeclarationBase type = FilterQueries.SingleOrNull<DeclarationBase>(FilterQueries.EnumerateMembers(this, ArrayTypeName));
		if (type != null)
		{
			// Instantiates the array declaration with the element as its one type argument, for
			// example Array over int.
			type = type.Instantiate(Body, new LookupResult[] { Element.Target });
		}
		return type;
	}
}

/// <summary>
/// Expression with optional Rank and Bound operands and an assignment operator in Sizes; its result
/// type follows Rank.
/// </summary>
internal sealed class MaxSizeExpression : CallableSymbol
{
	public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Rank;
	public readonly ReferenceNode.EnumReference<AssignOperator> Sizes;
	public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Bound;
	public override int ChildCount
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
			return false;
		}
	}
	public override ExprKind Visibility
	{
		get
		{
			// Impure only when Bound is impure and Rank is not Local; for example Bound Impure
			// with Rank Local gives None.
			if (Bound.Target.Visibility == ExprKind.Impure && Rank.Target.Visibility != ExprKind.Local)
			{
				return ExprKind.Impure;
			}
			return ExprKind.None;
		}
	}
	public override LiteralKind Category
	{
		get
		{
			return LiteralKind.Assignment;
		}
	}
	public override int Arity
	{
		get
		{
			// Floors the arity at 1: Rank and Bound arities 0 and 0 give 1, while 2 and 3 give 5.
			return Math.Max(1, Rank.Target.Arity + Bound.Target.Arity);
		}
	}
	public MaxSizeExpression()
	{
		Rank = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
		Sizes = new ReferenceNode.EnumReference<AssignOperator>(this);
		Bound = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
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
			result = Rank;
			break;
		case 1:
			result = Sizes;
			break;
		case 2:
			result = Bound;
			break;
		default:
			result = null;
			break;
		}
		return result;
	}
	public override void CollectExceptions(ChildCollector collector)
	{
		collector.Add(Rank);
		collector.Add(Bound);
	}
	protected override LookupResult ComputeReturnType()
	{
		// Without a Rank the result is an empty type reference owned by this node, not null.
		if (Rank.IsDefault)
		{
			return new EmptyTypeReference(this);
		}
		return Rank.Target.ReturnType;
	}
}

internal sealed partial class LazyEvaluatedExpression : CallableSymbol
{
	/// <summary>
	/// Cached visibility; CanClaim reports that the slot is free to fill, and ResetState empties it
	/// again.
	/// </summary>
	private ResettableSlot<ExprKind> visibility;
	public override bool IsDefinite
	{
		get
		{
			return false;
		}
	}
	public override ExprKind Visibility
	{
		get
		{
			// The first read computes and stores the value, and later reads return the cached one
			// until a reset.
			if (visibility.CanClaim)
			{
				visibility.Set(ComputeVisibility(), null);
			}
			return visibility.Value;
		}
	}
	public override LiteralKind Category
	{
		get
		{
			return LiteralKind.Primary;
		}
	}
	public override int Arity
	{
		get
		{
			return 0;
		}
	}
	public LazyEvaluatedExpression()
	{
	}
	public override void Accept(ICodeModelVisitor visitor, object state = null)
	{
		base.Accept(visitor, state);
		visitor.Visit(this, state);
	}
	public override void ResetState()
	{
		base.ResetState();
		// Clearing the cache makes the next Visibility read recompute against the current root
		// annotations.
		visibility.Reset(null);
	}
	/// <summary>
	/// This expression contributes no exceptions.
	/// </summary>
	public override void CollectExceptions(ChildCollector collector)
	{
	}
	private ExprKind ComputeVisibility()
	{
		// Exported only when the owner's root carries the export annotation; the cast requires the
		// root to implement IAnnotatable.
		if (!((IAnnotatable)Owner.Root).HasAnnotation(WellKnownNames.ExportName))
		{
			return ExprKind.None;
		}
		return ExprKind.Exported;
	}
}

internal sealed partial class BinaryExpression2 : CallableSymbol
{
	public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Left;
	public readonly ReferenceNode.EnumReference<BinaryOperator> Operator;
	public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Right;
	public override int ChildCount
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
			// Definite only when both operands are definite.
			return Left.Target.IsDefinite && Right.Target.IsDefinite;
		}
	}
	public override LiteralKind Category
	{
		get
		{
			// Maps each operator to its grammar category; any operator not listed throws through
			// ContextErrors.UnexpectedValue.
			switch (Operator.StoredValue)
			{
			case BinaryOperator.Multiply:
			case BinaryOperator.Divide:
			case BinaryOperator.Modulo:
				return LiteralKind.Multiplicative;
			case BinaryOperator.Add:
			case BinaryOperator.Subtract:
				return LiteralKind.Additive;
			case BinaryOperator.ShiftLeft:
			case BinaryOperator.ShiftRight:
				return LiteralKind.Shift;
			case BinaryOperator.LessThan:
			case BinaryOperator.GreaterThan:
			case BinaryOperator.LessThanOrEqual:
			case BinaryOperator.GreaterThanOrEqual:
				return LiteralKind.Relational;
			case BinaryOperator.Equal:
			case BinaryOperator.NotEqual:
				return LiteralKind.Equality;
			case BinaryOperator.BitwiseAnd:
				return LiteralKind.BitwiseAnd;
			case BinaryOperator.BitwiseXor:
				return LiteralKind.BitwiseXor;
			case BinaryOperator.BitwiseOr:
				return LiteralKind.BitwiseOr;
			case BinaryOperator.LogicalAnd:
				return LiteralKind.LogicalAnd;
			case BinaryOperator.LogicalOr:
				return LiteralKind.LogicalOr;
			default:
				throw ContextErrors.UnexpectedValue(Operator.StoredValue);
			}
		}
	}
	public override int Arity
	{
		get
		{
			BinaryOperator op = Operator.StoredValue;
			// Logical and/or take the larger operand arity, so 2 and 3 give 3; every other
			// operator adds them, giving 5.
			if (op == BinaryOperator.LogicalOr || op == BinaryOperator.LogicalAnd)
			{
				return Math.Max(Left.Target.Arity, Right.Target.Arity);
			}
			return Left.Target.Arity + Right.Target.Arity;
		}
	}
	public BinaryExpression2()
	{
		Left = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
		Operator = new ReferenceNode.EnumReference<BinaryOperator>(this);
		Right = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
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
			result = Left;
			break;
		case 1:
			result = Operator;
			break;
		case 2:
			result = Right;
			break;
		default:
			result = null;
			break;
		}
		return result;
	}
	public override void CollectExceptions(ChildCollector collector)
	{
		collector.Add(Left);
		collector.Add(Right);
	}
	public override Expression2 GetFallback()
	{
		// Only add, subtract, multiply and divide have a fallback; any other operator yields null.
		ArithmeticOperator op;
		switch (Operator.StoredValue)
		{
		case BinaryOperator.Add:
			op = ArithmeticOperator.Add;
			break;
		case BinaryOperator.Subtract:
			op = ArithmeticOperator.Subtract;
			break;
		case BinaryOperator.Multiply:
			op = ArithmeticOperator.Multiply;
			break;
		case BinaryOperator.Divide:
			op = ArithmeticOperator.Divide;
			break;
		default:
			return null;
		}
		// Both operands need fallbacks; if the left one is null the right one is never asked and
		// the whole fallback is null.
		Expression2 left = Left.Target.GetFallback();
		if (left == null)
		{
			return null;
		}
		Expression2 right = Right.Target.GetFallback();
		if (right == null)
		{
			return null;
		}
		return new ConditionalExpression2(left, op, right);
	}
}

internal sealed partial class ExceptionDocumentation : Statement2
{
	public readonly ReferenceNode.EquatableValueReference<bool> IsDocumented;
	public readonly ItemList<Statement2>.ChildListSlot Children;
	public override int ChildCount
	{
		get
		{
			return 2;
		}
	}
	public ExceptionDocumentation()
	{
		Children = new ItemList<Statement2>.ChildListSlot(this);
		IsDocumented = new ReferenceNode.EquatableValueReference<bool>(this);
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
			result = IsDocumented;
			break;
		case 1:
			result = Children;
			break;
		default:
			result = null;
			break;
		}
		return result;
	}
	public override void CollectExceptions(ChildCollector collector)
	{
		collector.Add(Children);
	}
	/// <summary>
	/// In mode 2 the Children slot is replaced by generated THROWS entries computed from the throw
	/// signature; other modes and other children pass through unchanged.
	/// </summary>
	protected override Child Rewrite(Child child, ref int mode)
	{
		if (mode == 2 && ReferenceEquals(child, Children))
		{
			ConstructorInitializer initializer = Parent as ConstructorInitializer;
			// Uses the initializer's signature when this node's parent is a constructor
			// initializer, else the default signature.
			Signature source = initializer != null ? initializer.References : DefaultSignature;
			// The overall severity picks the output: Possible gives one list holding a generic
			// System.Exception entry, Declared gives one entry per declared thrown type, and any
			// other severity leaves result null.
			ThrowSeverity kind = source.OverallSeverity;
			ItemList<Statement2> result = null;
			if (kind == ThrowSeverity.Possible)
			{
				result = new ItemList<Statement2>.ChildListSlot(this);
				ListNode3 list = new ListNode3();
				result.Add(list);
				list.Children.Add(new NamedNode("THROWS: ::System.Exception"));
			}
			if (kind == ThrowSeverity.Declared)
			{
				if (result == null)
				{
					result = new ItemList<Statement2>.ChildListSlot(this);
				}
				// Keeps only types declared at that severity, then removes duplicate names and
				// sorts them so the output order is stable; for example B.Error, A.Error, B.Error
				// becomes A.Error, B.Error.
				Context[] names = source.ThrownTypes
					.Where(type => source.GetSeverity(type) == kind)
					.Select(type => type.FullName)
					.Distinct()
					.OrderBy(name => name)
					.ToArray();
				foreach (Context name in names)
				{
					result.Add(new NamedNode("THROWS: " + (string)name));
				}
			}
			return result;
		}
		return child;
	}
}
