/// <summary>A node of an imported model (mesh, part, transform).</summary>
internal interface IElementNode2
{
}
