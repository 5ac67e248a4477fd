using System;

/// <summary>A pyramid whose tiles are rendered from the vector shapes it caches.</summary>
internal interface IShapeTileSource : PyramidSourceData, IItemCache<MapShape>
{
}
