using System;

internal sealed partial class TerrainLayer2 : IComparable<TerrainLayer2>
{
    private static readonly LogChannel log;

    internal TerrainTile tile;

    private TerrainLayerKind kind;

    /// <summary>The sort order; -1000 marks layer alpha.</summary>
    private float opacity;

    private string label;

    private TerrainLayerFlags flags;

    private LayerMask mask;

    private LayerOverlay overlay;

    private TerrainLayerBindings textures;

    private UnitMap tint;

    private int sortOrder;

    private bool isVisible;

    private bool isEnabled;
}
