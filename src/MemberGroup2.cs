/*
 * Picks one container from a group's overloads and candidate callables, then reads its type,
 * visibility and references from that pick. The constructor wires Scope5 to SelectCandidates,
 * which yields the best match or nothing. The other members read that resolved item through
 * Scope5.RequiredItem, OptionalItem or Target. Children and Members are views of the same Scope5
 * target.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed partial class MemberGroup2 : CallExpression
{
	public readonly ReferenceNode.ChildCollectionReference<GroupNode2, IContainer>.PresentChildReference Scope5;

	public ItemList<CallableSymbol> Children => Scope5.Target.Candidates;

	public override int Kind => 1;

	public override bool IsDefinite => false;

	public override ExprKind Visibility
	{
		get
		{
			if (!AnnotationExtensions.HasAnnotation(Scope5.RequiredItem.Declaration, WellKnownNames.MarshalName))
			{
				return ExprKind.None;
			}
			return ExprKind.Marshalled;
		}
	}

	public override LiteralKind Category => LiteralKind.None;

	public override int Arity
	{
		get
		{
			// The sum covers every candidate. For example, arities 2 and 3 give 5, which is
			// returned unchanged when the container or any ancestor carries the dynamic
			// annotation.
			int total = Scope5.Target.Candidates.Sum(candidate => candidate.Arity);
			IContainer container = Scope5.RequiredItem;
			// The do-while checks the selected container itself before its parents, and stops when
			// Parent is null.
			do
			{
				if (AnnotationExtensions.HasAnnotation((IAnnotatable)container, WellKnownNames.DynamicName))
				{
					return total;
				}
				container = container.Parent;
			}
			while (container != null);
			// Only reached when no container in the chain has the dynamic annotation.
			return MathUtil.Limit(1, total);
		}
	}

	public ReferenceNode.SingleReference<CallableSymbol> Members => Scope5.Target.Items;

	public MemberGroup2()
	{
		Scope5 = new ReferenceNode.ChildCollectionReference<GroupNode2, IContainer>.PresentChildReference(this, new ReferenceSelector<GroupNode2, IContainer>(SelectCandidates));
	}

	public override void Accept(ICodeModelVisitor visitor, object data = null)
	{
		base.Accept(visitor, data);
		visitor.Visit(this, data);
	}

	public override Child GetChild(int index)
	{
		if (index == 0)
		{
			return Scope5;
		}
		return null;
	}

	public override void CollectReferences(ChildCollector collector)
	{
		// With no ClassSymbol3 selected, references come from the first member's return type
		// instead: the members listed by its implements list, plus the exception type when that
		// type is async-annotated.
		ClassSymbol3 classSymbol = Scope5.OptionalItem as ClassSymbol3;
		if (classSymbol == null)
		{
			if (Members.Target.ReturnType.ResolvedType is TypeSymbol3 type)
			{
				if (type.ImplementsList.IsNotDefault)
				{
					foreach (MemberSourceNode source in type.ImplementsList.Target.Members)
					{
						collector.Add(source.Members.RequiredItem, ThrowSeverity.Error);
					}
				}
				if (AnnotationExtensions.HasAnnotation(type, WellKnownNames.AsyncName))
				{
					collector.Add(Body.Resolve(WellKnownNames.ExceptionType, true), ThrowSeverity.Error);
				}
			}
			return;
		}
		// With a ClassSymbol3 selected, both reference sets and the class symbol itself are
		// reported.
		collector.Add<CallableSymbol>(Members);
		collector.Add<CallableSymbol>(Children);
		collector.Add((IReferenceSource)classSymbol);
	}

	protected override LookupResult ComputeReturnType()
	{
		IContainer container = Scope5.OptionalItem;
		// An empty type reference stands in both when nothing was selected and when the selection
		// has no result type.
		if (container == null || container.ResultType.IsDefault)
		{
			return new EmptyTypeReference(this);
		}
		return container.ResultType.Target;
	}

	private IEnumerable<IContainer> SelectCandidates(ContextBase context, GroupNode2 group)
	{
		IEnumerable<IContainer> overloads = Scope5.Target.Items.Target.Overloads;
		ItemList<CallableSymbol> candidates = Scope5.Target.Candidates;
		// SelectBest runs with false only when the true pass returns null. This yields at most one
		// container, so Scope5 resolves to zero or one item.
		IContainer best = SelectBest(true, overloads, candidates) ?? SelectBest(false, overloads, candidates);
		if (best != null)
		{
			yield return best;
		}
	}
}
