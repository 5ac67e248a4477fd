/// <summary>A member of the semantic model that owns parameters (method, property, delegate).</summary>
internal interface IContainer
{
}
