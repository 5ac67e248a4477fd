using System;

internal sealed partial class TileCache
{
    double IItemCache<MapShape>.Weight
    {
        get { return Accuracy; }
        set { Accuracy = value; }
    }

    IReadOnlyList<MapShape> IItemCache<MapShape>.Items => Tiles;
}
