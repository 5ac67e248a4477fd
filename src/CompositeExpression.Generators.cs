/// <summary>
/// The array creation as the generators read it: <see cref="Receiver"/> holds the size expression,
/// Result the element type and Position the rank.
/// </summary>
internal sealed partial class CompositeExpression
{
    /// <summary>
    /// The size expression; same as <see cref="Receiver"/>.
    /// </summary>
    public ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference Size => Receiver;

    public ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference Target => Receiver;
}
