/*
 * Reports virtual calls made inside constructor initializers. Each ConstructorInitializer that is
 * not contained gets a ConstructorCallScanner, which visits its MemberGroup2 nodes and runs a
 * chain of early exits. A call is reported at error severity only when its container exists, lacks
 * the NonSerialized annotation, has a this-like dispatch target, is virtual and not final, and is
 * not a member of the initializer's own sealed owner.
 */
using System.Runtime.CompilerServices;

internal sealed class ConstructorVirtualCallCheck : Checker<CoreTypeRegistry>
{
	public static readonly Checker<CoreTypeRegistry> Instance = new ConstructorVirtualCallCheck();

	private ConstructorVirtualCallCheck()
	{
	}

	public void Analyze(CoreTypeRegistry registry, DiagnosticCollector result)
	{
		TypeCheckContext context = new TypeCheckContext();
		context.Reporter = result;
		ObjectTreeUtil.VisitAll<ConstructorInitializer>(registry, false, context.CheckType);
	}

	private static bool IsDispatchTarget(CallableSymbol target, bool outermost)
	{
		// Only the outermost target is compared with the this-like kinds; for example, a bare
		// ThisExpression returns true here.
		if (outermost)
		{
			if (target is TypeArgument || target is ThisExpression || target is LazyEvaluatedExpression)
			{
				return true;
			}
		}
		if (target is NamedReference reference)
		{
			return IsDispatchTarget(reference.Qualifier.Value, false);
		}
		return false;
	}

	private sealed class TypeCheckContext
	{
		public DiagnosticCollector Reporter;

		internal void CheckType(ConstructorInitializer initializer)
		{
			ConstructorCallScanner scanner = new ConstructorCallScanner();
			scanner.Parent = this;
			scanner.TypeDef = initializer;
			if (scanner.TypeDef.IsContained)
			{
				return;
			}
			ObjectTreeUtil.VisitAll<MemberGroup2>(scanner.TypeDef, false, scanner.CheckMethod);
		}
	}

	private sealed class ConstructorCallScanner
	{
		public ConstructorInitializer TypeDef;

		public TypeCheckContext Parent;

		internal void CheckMethod(MemberGroup2 call)
		{
			IContainer container = call.Scope5.Container;
			if (container == null)
			{
				return;
			}
			if (AnnotationExtensions.HasAnnotation(container.Declaration, WellKnownNames.NonSerializedName))
			{
				return;
			}
			if (!IsDispatchTarget(call.Members.Value, true))
			{
				return;
			}
			// The scan stops here when the owner is sealed and is also the container's declaring
			// type.
			if (TypeDef.RequiredOwner.IsSameTypeAs(container.DeclaringType) && TypeDef.RequiredOwner.IsSealed)
			{
				return;
			}
			if (!container.IsVirtual || container.IsFinal)
			{
				return;
			}
			Parent.Reporter.Report(call, true, DiagnosticSeverity.Error, "Virtual method call in constructor!");
		}
	}
}
