/// <summary>A node that names something that is looked up when the tree is resolved.</summary>
internal interface IResolvable
{
}
