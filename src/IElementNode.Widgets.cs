/// <summary>The name a widget application reads a surface's render context by.</summary>
internal partial interface IElementNode
{
}
