/// <summary>The terrain tile a document session shows, which scene components register their objects with.</summary>
internal partial interface IDocumentSession
{
    [Indexed]
    TerrainTile Scene { get; }

    /// <summary>Same as <see cref="Scene"/>.</summary>
    TerrainTile Terrain => Scene;
}
