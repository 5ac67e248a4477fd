/// <summary>A node that stands at a place in parsed source.</summary>
internal interface ExpressionNode
{
}
