/// <summary>A node that stands at a place in parsed source.</summary>
internal interface ExpressionNode
{
    /// <summary>The source range of the node; empty for a node that was not parsed.</summary>
    Point Location { get; }
}
