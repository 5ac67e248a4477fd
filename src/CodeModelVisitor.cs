using System.Collections.Generic;

/// <summary>
/// Base visitor in which every overload does nothing. Subclasses override only the node types they
/// handle. Nothing recurses into child nodes by default, so an override must call the helpers below
/// to descend.
/// </summary>
abstract class CodeModelVisitor : DisposableBase, ICodeModelVisitor
{
    public virtual void Visit (AttributedSymbol node, object state) { }
    public virtual void Visit (CompositeExpression node, object state) { }
    public virtual void Visit (ArrayTypeReference node, object state) { }
    public virtual void Visit (MaxSizeExpression node, object state) { }
    public virtual void Visit (LazyEvaluatedExpression node, object state) { }
    public virtual void Visit (ConditionalExpression2 node, object state) { }
    public virtual void Visit (BinaryExpression2 node, object state) { }
    public virtual void Visit (ExceptionDocumentation node, object state) { }
    public virtual void Visit (BoolFlagNode node, object state) { }
    public virtual void Visit (BinaryExpression3 node, object state) { }
    public virtual void Visit (UnaryExpression3 node, object state) { }
    public virtual void Visit (EmptyNode2 node, object state) { }
    public virtual void Visit (ReferenceExpression node, object state) { }
    public virtual void Visit (WrappedExpression node, object state) { }
    public virtual void Visit (NameHolder node, object state) { }
    public virtual void Visit (ClassSymbol2 node, object state) { }
    public virtual void Visit (TypeSymbol2 node, object state) { }
    public virtual void Visit (IdentifiedNode node, object state) { }
    public virtual void Visit (TextFilterNode node, object state) { }
    public virtual void Visit (NamedNode node, object state) { }
    public virtual void Visit (HeaderNode node, object state) { }
    public virtual void Visit (TernaryOperation node, object state) { }
    public virtual void Visit (EmptyMember node, object state) { }
    public virtual void Visit (Statement3 node, object state) { }
    public virtual void Visit (Expression2 node, object state) { }
    public virtual void Visit (ItemListNode node, object state) { }
    public virtual void Visit (ConstructorInitializer node, object state) { }
    public virtual void Visit (EmptyNode3 node, object state) { }
    public virtual void Visit (DeferredMember node, object state) { }
    public virtual void Visit (NoopStatement node, object state) { }
    public virtual void Visit (ListNode3 node, object state) { }
    public virtual void Visit (LeafNode node, object state) { }
    public virtual void Visit (TypeSymbol3 node, object state) { }
    public virtual void Visit (FilterGroupNode node, object state) { }
    public virtual void Visit (PairNode2 node, object state) { }
    public virtual void Visit (NamedString node, object state) { }
    public virtual void Visit (BinaryOperation node, object state) { }
    public virtual void Visit (OverloadSet2 node, object state) { }
    public virtual void Visit (ConstantExpression node, object state) { }
    public virtual void Visit (MemberSourceNode node, object state) { }
    public virtual void Visit (CallableSymbol node, object state) { }
    public virtual void Visit (ReferenceNode2 node, object state) { }
    public virtual void Visit (OwnerScope node, object state) { }
    public virtual void Visit (TextStyleNode node, object state) { }
    public virtual void Visit (BranchNode node, object state) { }
    public virtual void Visit (CompositeNode node, object state) { }
    public virtual void Visit (ChildSequence node, object state) { }
    public virtual void Visit (ConditionNode node, object state) { }
    public virtual void Visit (ForwardingSymbol node, object state) { }
    public virtual void Visit (IntegerExpression node, object state) { }
    public virtual void Visit (ModifierNode node, object state) { }
    public virtual void Visit (AnnotatedNode node, object state) { }
    public virtual void Visit (Sequence node, object state) { }
    public virtual void Visit (GroupNode2 node, object state) { }
    public virtual void Visit (MemberGroup2 node, object state) { }
    public virtual void Visit (CoreTypeRegistry node, object state) { }
    public virtual void Visit (EmptyNode node, object state) { }
    public virtual void Visit (ContextNode node, object state) { }
    public virtual void Visit (ScopeNode node, object state) { }
    public virtual void Visit (ReferenceBase node, object state) { }
    public virtual void Visit (ReferenceLeaf node, object state) { }
    public virtual void Visit (PairNode3 node, object state) { }
    public virtual void Visit (NamedReference node, object state) { }
    public virtual void Visit (TypedExpression node, object state) { }
    public virtual void Visit (Symbol node, object state) { }
    public virtual void Visit (ClassSymbol3 node, object state) { }
    public virtual void Visit (TypeReference node, object state) { }
    public virtual void Visit (TypeArgument node, object state) { }
    public virtual void Visit (NameSet node, object state) { }
    public virtual void Visit (VisitableNode node, object state) { }
    public virtual void Visit (BreakStatement node, object state) { }
    public virtual void Visit (ContinueStatement node, object state) { }
    public virtual void Visit (EmptyNode4 node, object state) { }
    public virtual void Visit (OverloadSet3 node, object state) { }
    public virtual void Visit (SingleChildNode node, object state) { }
    public virtual void Visit (NamedItemNode node, object state) { }
    public virtual void Visit (NameLookupNode node, object state) { }
    public virtual void Visit (Forwarder node, object state) { }
    public virtual void Visit (ReturnStatement2 node, object state) { }
    public virtual void Visit (ThrowStatement2 node, object state) { }
    public virtual void Visit (ValueNode2 node, object state) { }
    public virtual void Visit (lv node, object state) { }
    public virtual void Visit (CaseLabel node, object state) { }
    public virtual void Visit (PairNode node, object state) { }
    public virtual void Visit (LoopStatement node, object state) { }
    public virtual void Visit (TypeLookupNode node, object state) { }
    public virtual void Visit (TypeFilterNode node, object state) { }
    public virtual void Visit (Defaults node, object state) { }
    public virtual void Visit (Statement2 node, object state) { }
    public virtual void Visit (TryNode node, object state) { }
    public virtual void Visit (StructDeclaration node, object state) { }
    public virtual void Visit (SwitchNode node, object state) { }
    public virtual void Visit (SwitchSection node, object state) { }
    public virtual void Visit (QualifiedName node, object state) { }
    public virtual void Visit (SingleTextNode node, object state) { }
    public virtual void Visit (FilterNodeBase node, object state) { }
    public virtual void Visit (RealLiteralNode node, object state) { }
    public virtual void Visit (AttributeSection node, object state) { }
    public virtual void Visit (StringLiteralNode node, object state) { }
    public virtual void Visit (ReturnNode node, object state) { }
    public virtual void Visit (LookupResult node, object state) { }
    public virtual void Visit (DeclarationBase node, object state) { }
    public virtual void Visit (NamespaceNode2 node, object state) { }
    public virtual void Visit (IndexedExpression node, object state) { }
    public virtual void Visit (PropertyAccessor node, object state) { }
    public virtual void Visit (EmptyTypeReference node, object state) { }
    public virtual void Visit (TypeOperand node, object state) { }
    public virtual void Visit (ParameterDeclaration node, object state) { }
    public virtual void Visit (BlockContainer node, object state) { }
    public virtual void Visit (DefaultNode node, object state) { }
    public virtual void Visit (TextNode3 node, object state) { }

    /// <summary>
    /// A reference left at its default is skipped, so Accept is never called on an unset target.
    /// </summary>
    protected void VisitOptional <T> (ReferenceNode.SingleReference <T> reference, object state = null) where T : VisitableNode
    {
        if (reference.IsDefault)
            return;

        reference.Target.Accept (this, state);
    }

    /// <summary>
    /// Count is read on each pass, so items appended during the visit are also visited. Removing
    /// items during the visit can skip some.
    /// </summary>
    protected void VisitAll <T> (ItemList <T> list, object state = null) where T : VisitableNode
    {
        for (int i = 0; i < list.Count; i++)
            list [i].Accept (this, state);
    }

    /// <summary>
    /// Walks any sequence through its enumerator. Changing the source collection while visiting may
    /// end the enumeration with an exception.
    /// </summary>
    protected void VisitEach <T> (IEnumerable <T> items, object state = null) where T : VisitableNode
    {
        foreach (T item in items)
            item.Accept (this, state);
    }

    protected CodeModelVisitor () : base (false)
    {
    }
}

/// <summary>
/// Nodes dispatch to the matching Visit overload through Accept.
/// </summary>
abstract class VisitableNode : ObjectBase
{
    public abstract void Accept (ICodeModelVisitor visitor, object state = null);

    /// <summary>
    /// Sealed so that every node prints only its type name.
    /// </summary>
    public sealed override string ToString ()
    {
        return GetType ().Name;
    }
}
