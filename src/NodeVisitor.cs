internal partial class NodeVisitor : IVisitor
{
    /// <summary>
    /// Every hook has an empty body, so a subclass overrides only the node kinds it handles and the
    /// rest are skipped; no hook descends into child nodes, so a subclass that needs the children
    /// must visit them itself.
    /// </summary>
    [Hook]
    public virtual void Visit(Argument node, object context) { }
    [Hook]
    public virtual void Visit(AttributeSymbol node, object context) { }
    [Hook]
    public virtual void Visit(SwitchCase node, object context) { }
    /// <summary>
    /// NamespaceNode.AddType stores CodeUnit values, but NamespaceNode.Accept is empty, so visiting
    /// a namespace does not reach this hook for them.
    /// </summary>
    [Hook]
    public virtual void Visit(CodeUnit node, object context) { }
    /// <summary>
    /// The Contract hooks are separate overloads chosen by the node's static type at the call site,
    /// so a subclass must override each contract kind it meets; overriding one does not catch the
    /// others.
    /// </summary>
    [Hook]
    public virtual void Visit(ContractCompare node, object context) { }
    [Hook]
    public virtual void Visit(ContractBinary node, object context) { }
    [Hook]
    public virtual void Visit(ContractLiteral node, object context) { }
    [Hook]
    public virtual void Visit(ContractName node, object context) { }
    [Hook]
    public virtual void Visit(ContractInterval node, object context) { }
    [Hook]
    public virtual void Visit(ContractSimple node, object context) { }
    [Hook]
    public virtual void Visit(DelegateSymbol node, object context) { }
    [Hook]
    public virtual void Visit(ParameterList node, object context) { }
    [Hook]
    public virtual void Visit(ClassSymbol node, object context) { }
    /// <summary>
    /// Each expression kind has its own hook and none forwards to another, so a subclass that
    /// treats all expressions alike must override every one of them.
    /// </summary>
    [Hook]
    public virtual void Visit(BinaryExpression node, object context) { }
    [Hook]
    public virtual void Visit(InvocationExpression node, object context) { }
    [Hook]
    public virtual void Visit(CastExpression node, object context) { }
    [Hook]
    public virtual void Visit(DefaultExpression node, object context) { }
    [Hook]
    public virtual void Visit(ConditionalExpression node, object context) { }
    [Hook]
    public virtual void Visit(IndexExpression node, object context) { }
    /// <summary>
    /// CharLiteral, RealLiteral, StringLiteral and IntegerLiteral below have their own overloads,
    /// so calls made with those types do not land here.
    /// </summary>
    [Hook]
    public virtual void Visit(LiteralExpression node, object context) { }
    [Hook]
    public virtual void Visit(MemberAccessExpression node, object context) { }
    [Hook]
    public virtual void Visit(NamedCallExpression node, object context) { }
    [Hook]
    public virtual void Visit(ArrayCreation node, object context) { }
    [Hook]
    public virtual void Visit(UnaryExpression node, object context) { }
    [Hook]
    public virtual void Visit(ParameterSymbol node, object context) { }
    /// <summary>
    /// Unlike the other hooks this one is not virtual: a subclass cannot override it, a
    /// same-signature method in a subclass only hides it, and calls through a NodeVisitor reference
    /// still reach this empty body.
    /// </summary>
    [Hook]
    public void Visit(CodeLibrary node, object context) { }
    [Hook]
    public virtual void Visit(CharLiteral node, object context) { }
    [Hook]
    public virtual void Visit(RealLiteral node, object context) { }
    [Hook]
    public virtual void Visit(StringLiteral node, object context) { }
    [Hook]
    public virtual void Visit(LiteralValues node, object context) { }
    [Hook]
    public virtual void Visit(IntegerLiteral node, object context) { }
    [Hook]
    public virtual void Visit(ConstantMember node, object context) { }
    [Hook]
    public virtual void Visit(MethodSymbol node, object context) { }
    [Hook]
    public virtual void Visit(StructField node, object context) { }
    [Hook]
    public virtual void Visit(OverloadCandidate node, object context) { }
    [Hook]
    public virtual void Visit(PropertySymbol node, object context) { }
    [Hook]
    public virtual void Visit(ParameterInfo node, object context) { }
    [Hook]
    public virtual void Visit(MemberGroup node, object context) { }
    /// <summary>
    /// Statement hooks start here; a Block hook that wants its inner statements must visit them
    /// itself, since nothing here recurses.
    /// </summary>
    [Hook]
    public virtual void Visit(Block node, object context) { }
    [Hook]
    public virtual void Visit(AnnotatedStatement node, object context) { }
    [Hook]
    public virtual void Visit(CommentBlock node, object context) { }
    [Hook]
    public virtual void Visit(DebugBlock node, object context) { }
    [Hook]
    public virtual void Visit(DoWhileStatement node, object context) { }
    [Hook]
    public virtual void Visit(ExpressionStatement node, object context) { }
    [Hook]
    public virtual void Visit(ForStatement node, object context) { }
    [Hook]
    public virtual void Visit(ForEachStatement node, object context) { }
    [Hook]
    public virtual void Visit(IfStatement node, object context) { }
    [Hook]
    public virtual void Visit(ReturnStatement node, object context) { }
    [Hook]
    public virtual void Visit(JumpStatement node, object context) { }
    [Hook]
    public virtual void Visit(SwitchStatement node, object context) { }
    [Hook]
    public virtual void Visit(ThrowStatement node, object context) { }
    [Hook]
    public virtual void Visit(TryStatement node, object context) { }
    [Hook]
    public virtual void Visit(VariableStatement node, object context) { }
    [Hook]
    public virtual void Visit(WhileStatement node, object context) { }
    /// <summary>
    /// Type hooks: ArrayType, GenericTypeReference, ValueTypeNode, TypeParameterConstraint and
    /// PredefinedType are separate overloads with no shared fallback.
    /// </summary>
    [Hook]
    public virtual void Visit(ArrayType node, object context) { }
    [Hook]
    public virtual void Visit(GenericTypeReference node, object context) { }
    [Hook]
    public virtual void Visit(ValueTypeNode node, object context) { }
    [Hook]
    public virtual void Visit(TypeParameterConstraint node, object context) { }
    [Hook]
    public virtual void Visit(PredefinedType node, object context) { }
    [Hook]
    public virtual void Visit(ConstantSymbol node, object context) { }
    /// <summary>
    /// Documentation-comment hooks follow, from the whole DocComment down to its text, paragraph,
    /// parameter, reference and list nodes.
    /// </summary>
    [Hook]
    public virtual void Visit(DocComment node, object context) { }
    [Hook]
    public virtual void Visit(DocBlockContent node, object context) { }
    [Hook]
    public virtual void Visit(ExceptionNode node, object context) { }
    [Hook]
    public virtual void Visit(WhitespaceNode node, object context) { }
    [Hook]
    public virtual void Visit(CodeBlockNode node, object context) { }
    [Hook]
    public virtual void Visit(ListNode node, object context) { }
    [Hook]
    public virtual void Visit(ParamRefNode node, object context) { }
    [Hook]
    public virtual void Visit(SeeNode node, object context) { }
    [Hook]
    public virtual void Visit(TextNode2 node, object context) { }
    [Hook]
    public virtual void Visit(ParaNode node, object context) { }
    [Hook]
    public virtual void Visit(ParamNode node, object context) { }
    [Hook]
    public virtual void Visit(MemberRefNode node, object context) { }
    [Hook]
    public virtual void Visit(SeeAlsoNode node, object context) { }
    [Hook]
    public virtual void Visit(TypeParamNode node, object context) { }
    /// <summary>
    /// Like every hook here, this is a no-op unless a subclass overrides it.
    /// </summary>
    [Hook]
    public virtual void Visit(ValueNode node, object context) { }
}
