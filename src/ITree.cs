/// <summary>A tree of tiles or regions, organized by level.</summary>
internal interface ITree
{
}
