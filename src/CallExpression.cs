/// <summary>
/// A call in the PSI code model: the callable symbols that invoke a method (found by the virtual-call
/// check, wrapped by the C++ writer). Configuration scripts use <see cref="FunctionCallExpression"/>.
/// </summary>
internal abstract partial class CallExpression : CallableSymbol
{
    /// <summary>
    /// The link to the invoked method: its value is the callee with the arguments, and it resolves to
    /// the overload the call picked.
    /// </summary>
    public abstract ReferenceNode.ChildCollectionReference<GroupNode2, IContainer> Method { get; }
}
