/// <summary>A node of documentation content.</summary>
internal interface IContentNode
{
}
