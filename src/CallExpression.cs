/// <summary>
/// A call in the PSI code model: the callable symbols that invoke a method (found by the virtual-call
/// check, wrapped by the C++ writer). Configuration scripts use <see cref="FunctionCallExpression"/>.
/// </summary>
internal abstract partial class CallExpression : CallableSymbol
{
}
