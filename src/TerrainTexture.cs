/*
 * Owns three texturing batches plus a tile layout and pushes their parameters into a shader table.
 * BindBuffer registers the layout parameters, then binds each batch with its own index 0 to 2 and
 * passes bit 0 of its options on to the batches as bit 4. Upload lets each batch upload itself and
 * then writes the layout when its bit is set. GetFlags adds bit 1 for the batch list, and
 * SetAllFlags and Release pass through to the batches.
 */
using System;

internal sealed partial class TerrainTexture : GraphicsObject2
{
    public readonly FixedList<TexturingBatch> Batches = new(3);

    private int albedoSlot = -1;

    private int glossSlot = -1;

    private int normalSlot = -1;

    private int occlusionSlot = -1;

    private int opacitySlot = -1;

    private int reflectivitySlot = -1;

    private int terrainDataSlot = -1;

    private TileOrientation layout = TileOrientation.Identity;

    public TileOrientation Layout
    {
        get
        {
            return layout;
        }
        set
        {
            if (!layout.Equals(value))
            {
                layout = value;
                SetFlag(2L);
            }
        }
    }

    public TerrainTexture()
        : base("TerrainTexture")
    {
    }

    public override void Upload(ITableSource table, bool force = false)
    {
        var flags = GetFlags();
        // Batches are called unconditionally; each one checks its own flags and force.
        for (var i = 0; i < Batches.Count; i++)
        {
            Batches.GetItem(i).Upload(table, force);
        }

        if ((flags & 2) != 0L)
        {
            // Bit 2 is raised by the Layout setter, which stores a value only when it differs.
            Layout.WriteTo(table, terrainDataSlot, albedoSlot, glossSlot, normalSlot, occlusionSlot, opacitySlot, reflectivitySlot);
        }
    }

    public override long GetFlags()
    {
        return base.GetFlags() | Batches.FlagOrDefault(1L);
    }

    public override void SetAllFlags(bool value)
    {
        base.SetAllFlags(value);
        Batches.SetAllFlags(value);
    }

    public override void Release()
    {
        Batches.Release();
    }

    public override void BindBuffer(ITableSource table, int options = 0)
    {
        var reduced = (options & 1) != 0;
        terrainDataSlot = table.Register(LayerKind.Float, "g_terrainData");
        albedoSlot = table.Register(LayerKind.Vector4, "g_materialAlbedo");
        glossSlot = table.Register(LayerKind.Vector4, "g_materialGloss");
        normalSlot = table.Register(LayerKind.Vector4, "g_materialNormal");
        occlusionSlot = table.Register(LayerKind.Vector4, "g_materialOcclusion");
        reflectivitySlot = table.Register(LayerKind.Vector4, "g_materialReflectivity");
        opacitySlot = table.Register(LayerKind.Vector4, "g_materialOpacity");
        for (var i = 0; i < Batches.Count; i++)
        {
            // Example: batch 2 with the reduced bit set gets options 2 | 4 = 6.
            Batches.GetItem(i).BindBuffer(table, i | (reduced ? 4 : 0));
        }
    }
}
