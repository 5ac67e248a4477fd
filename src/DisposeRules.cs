/*
 * Checks disposal and ownership rules over a CoreTypeRegistry tree. Analyze creates one
 * DisposeContext that holds the shared DiagnosticCollector and walks the tree once per node kind
 * in a fixed order, each visitor passing nodes to static rule methods. Ownership tracking has two
 * phases: VisitOwnershipExpression records created expressions in TransferredObjects, and later
 * passes remove those that are assigned, passed as arguments, returned, thrown or yielded.
 * Whatever is left at the end is reported as orphaned. Each rule method carries a Rule attribute
 * whose message the collector reads from the call stack.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

internal sealed partial class DisposeRules : Checker<CoreTypeRegistry>
{
  /// <summary>
  /// The private constructor makes this field the way other code obtains the checker.
  /// </summary>
  public static readonly Checker<CoreTypeRegistry> Instance = new DisposeRules();

  DisposeRules()
  {
  }

  public void Analyze(CoreTypeRegistry registry, DiagnosticCollector results)
  {
    // One context per run, so the transfer buffer starts empty for each registry analyzed.
    var context = new DisposeContext();
    context.Results = results;
    ObjectTreeUtil.ForEach<ClassSymbol2>(registry, false, context.VisitClass);
    ObjectTreeUtil.ForEach<MemberGroup2>(registry, false, context.VisitDisposeCall);
    ObjectTreeUtil.ForEach<MaxSizeExpression>(registry, false, context.VisitAssignment);
    ObjectTreeUtil.ForEach<IAnnotatable>(registry, false, context.VisitOwnedMember);
    // The buffer is created just before the pass that fills it. Filling must come before the
    // removal passes below: an entry added after its consuming assignment or return had been
    // visited would stay in the buffer and be reported as orphaned.
    context.TransferredObjects = new KeyBuffer<CallableSymbol>(12);
    ObjectTreeUtil.ForEach<CallableSymbol>(registry, false, context.VisitOwnershipExpression);
    ObjectTreeUtil.ForEach<MaxSizeExpression>(registry, false, context.VisitOwnershipAssignment);
    ObjectTreeUtil.ForEach<ReturnNode>(registry, false, context.VisitArgument);
    ObjectTreeUtil.ForEach<CallableSymbol>(registry, false, context.VisitArgument);
    ObjectTreeUtil.ForEach<PairNode3>(registry, false, context.VisitLocal);
    ObjectTreeUtil.ForEach<MemberGroup2>(registry, false, context.VisitDisposeTransfer);
    ObjectTreeUtil.ForEach<OverloadSet3>(registry, false, context.VisitArrayCreation);
    ObjectTreeUtil.ForEach<ConstructorInitializer>(registry, false, context.VisitInitializer);
    ObjectTreeUtil.ForEach<OwnerScope>(registry, false, context.VisitField);
    ObjectTreeUtil.ForEach<ReferenceExpression>(registry, false, context.VisitReturn);
    ObjectTreeUtil.ForEach<WrappedExpression>(registry, false, context.VisitThrow);
    ObjectTreeUtil.ForEach<Forwarder>(registry, false, context.VisitYield);
    // Entries still present were never consumed, and each is reported unless its trivia carries
    // the "[!]" marker.
    foreach (var n in context.TransferredObjects.Snapshot())
      CheckOrphanedExpression(results, n);
  }

  /// <summary>
  /// NoInlining keeps each rule method as its own stack frame. DiagnosticCollector.MessageType
  /// needs that frame to find the Rule attribute and read its message.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  [Rule("8E761295-5DB0-42C1-BEF3-7338FFEF887D", "Body of disposable constructor must be wrapped in catch-all/dispose block iff throwing.", RuleLevel.Error)]
  static void CheckDisposableConstructor(DiagnosticCollector result, ClassSymbol3 node)
  {
    var statements = node.Attributes2.Value.Children;
    var i = 0;
    // Skips leading ListNode3 statements. A body that is empty or made only of them is never
    // reported.
    for (; i < statements.Count && statements[i] is ListNode3; i++)
    {
    }
    if (i == statements.Count) return;
    // Accepted shape: exactly one remaining statement, a try whose catch variable has the
    // exception type, whose handler has two children, the first a reference to a member group
    // declared in a class annotated with NonSerializedName, and whose try body throws. Any other
    // shape, including this one with a non-throwing try body, falls through to the check on the
    // whole body.
    if (i + 1 == statements.Count)
    {
      var tryCatch = statements[i] as TryNode;
      if (tryCatch != null && tryCatch.CatchVariable.Value.Type.Value.MatchesType(WellKnownNames.ExceptionType))
      {
        var handler = tryCatch.CatchBody.Value;
        if (handler.Children.Count == 2 && handler.Children[0] is ReferenceNode2)
        {
          var callee = ((ReferenceNode2)handler.Children[0]).TargetRef.Value;
          if (callee is MemberGroup2)
          {
            var container = ((MemberGroup2)callee).Scope5.MemberOrNull;
            if (container != null)
            {
              var owner = container.DeclaringSymbol as ClassSymbol3;
              if (owner != null && AnnotationExtensions.HasAnnotation(owner, WellKnownNames.NonSerializedName))
              {
                if (tryCatch.TryBody.Value.ControlFlow.Outcome == ThrowSeverity.Throws)
                  return;
              }
            }
          }
        }
      }
    }
    // Reports only when the whole body can throw. For example, a body holding one plain throwing
    // call is flagged, while the same call inside the accepted try shape returned above.
    if (node.Attributes2.Value.ControlFlow.Outcome != ThrowSeverity.Throws)
      return;
    result.CreateInspectionError(node, true, DiagnosticSeverity.Error);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  [Rule("9C583208-CCC2-49E4-9F2B-81D71BDD3D76", "Class is missing disposal method.", RuleLevel.Error)]
  static void CheckMissingDisposal(DiagnosticCollector result, ClassSymbol2 node, string[] fields)
  {
    // Reports once for the class whenever any field name is given. The names themselves are not
    // used in the message.
    if (fields.Length != 0)
      result.CreateInspectionError(node, true, DiagnosticSeverity.Error);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  [Rule("08BEAF7B-9B31-4081-943E-74BDE767911B", "Disposal must be followed by assignment to null.", RuleLevel.Error)]
  static void NullAssignment(DiagnosticCollector result, MemberGroup2 node)
  {
    // Only member groups whose member is an extension method count as dispose calls. The same gate
    // starts the other two dispose rules.
    if (!IsDisposeOrDisposable(node))
      return;
    var receiver = GetDisposalReceiver(node);
    if (receiver == null)
      return;
    var owner = receiver.Owner2;
    // Only receivers owned by an owner scope are checked. Readonly owners are exempt because they
    // cannot be reassigned to null.
    if (owner == null || !TypeTestExtensions.IsOwnerScope(owner))
      return;
    if (((Symbol)owner).IsReadonly)
      return;
    // The parent is unwrapped before this test, unlike the direct parent test in
    // InappropriateDisposeInspection.
    if (IsNullAssignmentOf(ObjectTreeUtil.Unwrap(node.Parent) as ReferenceNode2, owner))
      return;
    result.CreateInspectionError(node, true, DiagnosticSeverity.Error);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  [Rule("9AC970EF-70F3-434F-B6E1-113DFBF031D0", "Dispose call must be root expression.", RuleLevel.Error)]
  static void InappropriateDisposeInspection(DiagnosticCollector result, MemberGroup2 node)
  {
    if (!IsDisposeOrDisposable(node))
      return;
    // Tested on the direct parent without unwrapping, so any node between the call and a
    // ReferenceNode2 causes a report.
    if (!(node.Parent is ReferenceNode2))
      result.CreateInspectionError(node, true, DiagnosticSeverity.Error);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  [Rule("5C773441-1BB8-43B9-B4FF-1F35E563831A", "Field '{0}' is not cleared upon disposal.", RuleLevel.Error)]
  static void CheckFieldsCleared(DiagnosticCollector result, ClassSymbol3 node, string[] fields)
  {
    // Works on a copy. List.Remove drops one occurrence per cleared name, so a field listed twice
    // needs two clears. Example: fields {a, b} with only a cleared gives one report, "Field 'b' is
    // not cleared upon disposal."
    var remaining = new List<string>(fields);
    foreach (var name in ClearedFields(node))
      remaining.Remove(name);
    foreach (var name in remaining)
      result.CreateInspectionError(node, true, DiagnosticSeverity.Error, new object[] { name });
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  [Rule("4531B6C3-678C-4E69-B750-54B3AED08E4D", "Invalid ownership transfer: {0}.", RuleLevel.Error)]
  static void AssignmentInspectionImpl(DiagnosticCollector result, IMutableList<CallableSymbol> map, ContextBase node, CallableSymbol value, ExprKind left, ExprKind right)
  {
    // left is the value's own kind and right is the kind the destination expects. A created value
    // is dropped from the orphan buffer whether or not the pairing below is accepted, so it is not
    // reported a second time as orphaned.
    if (left == ExprKind.Created)
      map.Remove(value);
    // Always accepted: Borrowed to Borrowed, Owned to Borrowed or Transferred, and Created to
    // Transferred.
    if (left == ExprKind.Borrowed && right == ExprKind.Borrowed)
      return;
    if (left == ExprKind.Owned)
    {
      if (right == ExprKind.Borrowed || right == ExprKind.Transferred)
        return;
    }
    if (left == ExprKind.Created && right == ExprKind.Transferred)
      return;
    // Borrowed into Transferred passes only for variadic values, types whose definition has no
    // entry method, or values marked "[!]". Created into Borrowed passes under the last two of
    // these conditions.
    if (left == ExprKind.Borrowed && right == ExprKind.Transferred)
    {
      if (value.IsVariadic)
        return;
      if (!value.ReturnType.Definition.HasEntryMethod)
        return;
      var trivia = value.Trivia;
      if (trivia != null && trivia.HasMarker("[!]"))
        return;
    }
    if (left == ExprKind.Created && right == ExprKind.Borrowed)
    {
      if (!value.ReturnType.Definition.HasEntryMethod)
        return;
      var trivia = value.Trivia;
      if (trivia != null && trivia.HasMarker("[!]"))
        return;
    }
    // Every other pairing is reported. For example, a created value x whose type has an entry
    // method, passed as Borrowed, gives "Invalid ownership transfer: 'x' / Created => Borrowed."
    result.CreateInspectionError(node, true, DiagnosticSeverity.Error, new object[] { string.Format("'{2}' / {0} => {1}", left, right, value.ToSourceText()) });
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  [Rule("5FB02287-CBC3-4CF0-91FF-8A7E7EFDDF40", "Orphaned expression giving ownership.", RuleLevel.Error)]
  static void CheckOrphanedExpression(DiagnosticCollector result, CallableSymbol node)
  {
    // Trivia carrying the "[!]" marker exempts an orphaned expression, as it does in
    // AssignmentInspectionImpl.
    var trivia = node.Trivia;
    if (trivia != null && trivia.HasMarker("[!]"))
      return;
    result.CreateInspectionError(node, true, DiagnosticSeverity.Error);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  [Rule("1126CDFA-37F2-4657-BCA3-30BB653D6A79", "[Owner*] attributes must be declared on root member.", RuleLevel.Error)]
  static void OwnerAttributePlacementInspection(DiagnosticCollector result, IAnnotatable node)
  {
    // Runs only for nodes carrying at least one of the four annotations.
    if (!AnnotationExtensions.HasAnnotation(node, WellKnownNames.ImportName) && !AnnotationExtensions.HasAnnotation(node, WellKnownNames.MarshalName) && !AnnotationExtensions.HasAnnotation(node, WellKnownNames.ExportName) && !AnnotationExtensions.HasAnnotation(node, WellKnownNames.FlagsName))
      return;
    Symbol n = null;
    var parameter = node as ParameterDeclaration;
    // For a parameter bound to an accessor, the enclosing symbol is checked instead of the
    // parameter. Other nodes are checked themselves, and nodes that are not symbols are skipped.
    if (parameter != null && parameter.IsAccessorBound)
      n = parameter.Parent as Symbol;
    n = n ?? node as Symbol;
    if (n == null)
      return;
    if (n.IsRoot) return;
    result.CreateInspectionError(node, true, DiagnosticSeverity.Error);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  [Rule("BED89916-129C-499B-8608-699D6EEA9F5B", "[Owner] attribute must not be declared on static readonly fields.", RuleLevel.Error)]
  static void OwnerScopeStatic(DiagnosticCollector result, IAnnotatable node)
  {
    if (!AnnotationExtensions.HasAnnotation(node, WellKnownNames.ImportName))
      return;
    var field = node as OwnerScope;
    if (field == null)
      return;
    // Only fields that are both static and readonly are reported.
    if (!field.IsStatic || !field.IsReadonly)
      return;
    result.CreateInspectionError(node, true, DiagnosticSeverity.Error);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  [Rule("ED8B2421-3648-43A3-B796-A57088861046", "[Owner] must not be used on instance field of non-disposable type", RuleLevel.Error)]
  static void OwnerScopeType(DiagnosticCollector result, IAnnotatable node)
  {
    if (!AnnotationExtensions.HasAnnotation(node, WellKnownNames.ImportName))
      return;
    var field = node as OwnerScope;
    if (field == null)
      return;
    // Static fields are skipped here. Instance fields pass only when their RequiredOwner has an
    // entry method.
    if (field.IsStatic)
      return;
    if (field.RequiredOwner.HasEntryMethod)
      return;
    result.CreateInspectionError(node, true, DiagnosticSeverity.Error);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  [Rule("8401BCC5-5353-4F79-9768-8121C6D51BFF", "Target for dispose call must have ownership.", RuleLevel.Error)]
  static void IdempotentDisposeInspection(DiagnosticCollector result, MemberGroup2 node)
  {
    if (!IsDisposeOrDisposable(node))
      return;
    var receiver = GetDisposalReceiver(node);
    if (receiver == null)
      return;
    // Accepted when the receiver is owned, when its owner scope is owning, or when it was created
    // in place, tested in that order. Owner2 is read only after the first test fails.
    if (receiver.Visibility == ExprKind.Owned)
      return;
    var owner = receiver.Owner2;
    if (owner != null && owner.IsOwning)
      return;
    if (receiver.Visibility == ExprKind.Created)
      return;
    result.CreateInspectionError(node, true, DiagnosticSeverity.Error);
  }

  static ClassSymbol3 FindOwnerClass(ClassSymbol2 node)
  {
    // Returns the first ClassSymbol3 among the found methods whose root is annotated with
    // InternalsName, or null when there is none.
    return node.FindMethods(null, false).FirstOrDefault(x => x is ClassSymbol3 && AnnotationExtensions.HasAnnotation(x.Root, WellKnownNames.InternalsName)) as ClassSymbol3;
  }

  static IEnumerable<string> ClearedFields(ClassSymbol3 node)
  {
    var names = new List<string>(32);
    // The foreach casts each top-level child to Statement2, so a child of any other type throws
    // InvalidCastException. Statements for which GetClearedField returns null are skipped.
    foreach (Statement2 statement in node.Attributes2.Value.Children)
    {
      var name = GetClearedField(statement);
      if (name != null)
        names.Add(name);
    }
    return names;
  }

  static string[] NonDisposableFields(DeclarationBase node)
  {
    var names = new List<string>(32);
    foreach (Symbol member in node.Methods)
    {
      var field = member as OwnerScope;
      if (field != null)
      {
        var type = field.Scope4.Value;
        // Collects instance fields whose type satisfies Disposable but not Shared. Static fields
        // are never included.
        if (!field.IsStatic && type.SatisfiesConstraint(SymbolKind.Disposable) && !type.SatisfiesConstraint(SymbolKind.Shared))
          names.Add(field.Name.Value);
      }
    }
    return names.ToArray();
  }

  static bool IsDisposeOrDisposable(MemberGroup2 node)
  {
    return OverloadExtensions.IsExtensionMethod(node.Scope5.Member);
  }

  sealed partial class DisposeContext
  {
    /// <summary>
    /// Collector shared by every visitor of one Analyze run.
    /// </summary>
    public DiagnosticCollector Results;
    /// <summary>
    /// Created expressions not yet consumed. This is null until Analyze assigns it before the
    /// ownership passes, so visitors that touch it must run after that point.
    /// </summary>
    public IMutableList<CallableSymbol> TransferredObjects;

    internal void VisitDisposeCall(MemberGroup2 node)
    {
      InappropriateDisposeInspection(Results, node);
      NullAssignment(Results, node);
      IdempotentDisposeInspection(Results, node);
    }

    internal void VisitAssignment(MaxSizeExpression node)
    {
      CheckAssignment(Results, node);
    }

    internal void VisitOwnedMember(IAnnotatable node)
    {
      OwnerAttributePlacementInspection(Results, node);
      OwnerScopeType(Results, node);
      OwnerScopeStatic(Results, node);
    }

    internal void VisitOwnershipExpression(CallableSymbol node)
    {
      // Tracks only created expressions whose return type definition has an entry method. Other
      // created expressions are never reported as orphaned.
      if (node.Visibility == ExprKind.Created && node.ReturnType.Definition.HasEntryMethod)
        TransferredObjects.Add(node);
    }

    internal void VisitOwnershipAssignment(MaxSizeExpression node)
    {
      var value = node.Bound.Value;
      // Variadic values are skipped entirely: they are neither checked nor removed from the
      // buffer.
      if (value.IsVariadic)
        return;
      // When the assignment target is itself Created, a created value is consumed without a
      // transfer check. Otherwise the value's kind is checked against the kind of Rank's value.
      if (node.Visibility == ExprKind.Created)
      {
        if (value.Visibility == ExprKind.Created)
          TransferredObjects.Remove(value);
        return;
      }
      AssignmentInspectionImpl(Results, TransferredObjects, node, value, value.Visibility, node.Rank.Value.Visibility);
    }

    internal void VisitArgument(ReturnNode node)
    {
      if (node.ValueRef.IsEmpty)
        return;
      // The destination counts as Transferred when the parameter's root is annotated with
      // MarshalName, and as Borrowed otherwise.
      AssignmentInspectionImpl(Results, TransferredObjects, node, node.ValueRef.Value, node.ValueRef.Value.Visibility, AnnotationExtensions.HasAnnotation(node.Parameter.Root, WellKnownNames.MarshalName) ? ExprKind.Transferred : ExprKind.Borrowed);
    }

    internal void VisitArrayCreation(OverloadSet3 node)
    {
      var candidate = node.Candidate;
      if (candidate == null)
        return;
      // Pairs alternatives with candidate.MemberSet by position, so MemberSet must have at least
      // as many entries or indexing throws. Members with HasRawAttribute take ownership.
      for (var i = 0; i < node.Alternatives.Count; i++)
      {
        var value = node.Alternatives[i];
        AssignmentInspectionImpl(Results, TransferredObjects, node, value, value.Visibility, candidate.MemberSet[i].HasRawAttribute ? ExprKind.Transferred : ExprKind.Borrowed);
      }
    }

    internal void VisitInitializer(ConstructorInitializer node)
    {
      // Contained initializers are skipped, as are those without a resolved caller. Base arguments
      // are paired with caller members by index, as in VisitArrayCreation.
      if (node.IsContained)
        return;
      var caller = node.Caller;
      if (caller == null)
        return;
      for (var i = 0; i < node.BaseArguments.Count; i++)
      {
        var value = node.BaseArguments[i];
        AssignmentInspectionImpl(Results, TransferredObjects, node, value, value.Visibility, caller.MemberSet[i].HasRawAttribute ? ExprKind.Transferred : ExprKind.Borrowed);
      }
    }

    internal void VisitField(OwnerScope node)
    {
      if (node.IsContained)
        return;
      // Fields without an initializer value are skipped. An annotated field takes ownership
      // (Transferred), and any other field only borrows.
      if (node.CallableRef.IsEmpty)
        return;
      AssignmentInspectionImpl(Results, TransferredObjects, node, node.CallableRef.Value, node.CallableRef.Value.Visibility, node.IsAnnotated ? ExprKind.Transferred : ExprKind.Borrowed);
    }

    internal void VisitReturn(ReferenceExpression node)
    {
      var value = node.Inner.ValueOrNull;
      if (value == null)
        return;
      // A created value that is returned leaves through this node, so it is dropped from the
      // buffer without a transfer check. VisitThrow and VisitYield do the same for thrown and
      // yielded values.
      if (value.Visibility == ExprKind.Created)
        TransferredObjects.Remove(value);
    }

    internal void VisitThrow(WrappedExpression node)
    {
      var value = node.Inner.ValueOrNull;
      if (value == null)
        return;
      if (value.Visibility == ExprKind.Created)
        TransferredObjects.Remove(value);
    }

    internal void VisitYield(Forwarder node)
    {
      var value = node.Target.ValueOrNull;
      if (value == null)
        return;
      if (value.Visibility == ExprKind.Created)
        TransferredObjects.Remove(value);
    }
  }
}
