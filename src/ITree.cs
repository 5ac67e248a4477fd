/// <summary>A tree of tiles or regions, organized by level.</summary>
internal interface ITree
{
    /// <summary>The number of levels of the tree.</summary>
    int LevelCount { get; }

    /// <summary>The level at the index, or null when the tree has no such level.</summary>
    TreeLevel GetLevel(int index);
}
