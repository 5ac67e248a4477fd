/// <summary>A tree of tiles or regions, organized by level.</summary>
internal partial interface ITree : IDisposableResource
{
    /// <summary>The number of levels of the tree.</summary>
    int LevelCount { get; }

    /// <summary>The level at the index, or null when the tree has no such level.</summary>
    TreeLevel GetLevel(int index);

    /// <summary>The texels along a tile's side, margins included.</summary>
    int Resolution { get; }

    /// <summary>The cube units along a tile's side.</summary>
    int Size { get; }

    /// <summary>The area of the tile held in a slot.</summary>
    Rect GetRect(int slot);

    /// <summary>Asks for the tile of the key on a level; returns its slot, or a negative value while it is not loaded.</summary>
    int Request(int level, PatchKey key, bool wait);

    /// <summary>Drops the loaded tiles so they are requested again.</summary>
    void Invalidate();

    /// <summary>The tree descriptor that the terrain module sets up at start.</summary>
    static readonly ReadContext Descriptor = new ReadContext();
}
