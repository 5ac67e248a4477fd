/*
 * Collects a terrain material's per-layer textures, up to four layer slots and its displacement
 * settings, and writes whatever changed into a shader parameter table. Each setter stores a value
 * only when it differs and raises its own dirty bit; GetFlags merges those bits with one bit per
 * child list, and Upload reads the merged mask to choose which entries to rewrite. BindBuffer must
 * run first: it registers every parameter, keeps the returned handles in the slot fields and fixes
 * how many layer slots are active. Upload only reads the flags; nothing in it clears them.
 */
using System;

internal sealed class TerrainMaterial : GraphicsObject2
{
    /// <summary>
    /// Indexed by a slot's Index; entry i is paired with NormalTextures entry i when tile settings
    /// are written.
    /// </summary>
    public readonly FixedList<TerrainMaterialTexture> ColorTextures = new(64);

    /// <summary>
    /// Upload reads entries 0 to 3 when writing layer ids, whatever slotCount is.
    /// </summary>
    public readonly FixedList<TerrainMaterialSlot> Slots = new(4);

    public readonly FixedList<TerrainMaterialTexture> NormalTextures = new(64);

    private IGridSlice displacementMap;

    private Size2 displacementMode = Size2.Empty;

    private Vector2f displacementRange = new(0f, 1f);

    private IGridSlice displacementNormalMap;

    private float gridLines;

    private Vector32 heightBlend = Vector32.Zero;

    /// <summary>
    /// Number of active layer slots, taken from the low three bits of BindBuffer's options.
    /// </summary>
    private int slotCount;

    private Vector32 translation = Vector32.Zero;

    private Vector3 origin = Vector3.Zero;

    private float depth;

    private double angle;

    /// <summary>
    /// Handles stay -1 until BindBuffer registers them; the displacement ones are reset to -1 when
    /// BindBuffer is told to skip displacement.
    /// </summary>
    private int displacementSlot = -1;

    private int displacementInfoSlot = -1;

    private int displacementSettingsSlot = -1;

    private int gridLinesSlot = -1;

    private int materialSlot = -1;

    private int blendHSlot = -1;

    private int blendVSlot = -1;

    private int heightBlendSlot = -1;

    private int idsSlot = -1;

    private int originSlot = -1;

    private int settingsSlot = -1;

    private int transformSlot = -1;

    private int translateSlot = -1;

    private int weightsSlot;

    private int normalScaleSlot = -1;

    public IGridSlice DisplacementMap
    {
        set
        {
            if (displacementMap == value)
            {
                return;
            }

            displacementMap = value;
            // Dirty bits: 1 map, 2 mode, 4 range, 8 normal map, 16 grid lines, 32 height blend,
            // 128 translation, 256 origin, 512 depth, 1024 angle; 64, 2048 and 4096 come from the
            // child lists in GetFlags.
            SetFlag(1L);
        }
    }

    public Size2 DisplacementMode
    {
        set
        {
            if (displacementMode.Equals(value))
            {
                return;
            }

            displacementMode = value;
            SetFlag(2L);
        }
    }

    public Vector2f DisplacementRange
    {
        set
        {
            if (displacementRange.Equals(value))
            {
                return;
            }

            displacementRange = value;
            SetFlag(4L);
        }
    }

    public IGridSlice DisplacementNormalMap
    {
        set
        {
            if (displacementNormalMap == value)
            {
                return;
            }

            displacementNormalMap = value;
            SetFlag(8L);
        }
    }

    public float GridLines
    {
        set
        {
            if (gridLines == value)
            {
                return;
            }

            gridLines = value;
            SetFlag(16L);
        }
    }

    public Vector32 HeightBlend
    {
        set
        {
            if (heightBlend.Equals(value))
            {
                return;
            }

            heightBlend = value;
            SetFlag(32L);
        }
    }

    public Vector32 Translation
    {
        set
        {
            if (translation.Equals(value))
            {
                return;
            }

            translation = value;
            SetFlag(128L);
        }
    }

    public Vector3 Origin
    {
        set
        {
            if (origin.Equals(value))
            {
                return;
            }

            origin = value;
            SetFlag(256L);
        }
    }

    public float Depth
    {
        set
        {
            if (depth == value)
            {
                return;
            }

            depth = value;
            SetFlag(512L);
        }
    }

    public double Angle
    {
        set
        {
            if (angle == value)
            {
                return;
            }

            angle = value;
            SetFlag(1024L);
        }
    }

    public TerrainMaterial()
        : base("TerrainMaterial")
    {
    }

    public override void Upload(ITableSource table, bool force = false)
    {
        var flags = GetFlags();
        if ((flags & 256) != 0)
        {
            // The converter splits the origin into two vectors, which fill the two entries
            // registered for this parameter.
            var first = Converter.Convert(origin, out var second);
            table.SetVector3(originSlot, 0, first);
            table.SetVector3(originSlot, 1, second);
        }

        if ((flags & 128) != 0)
        {
            table.SetVector3(translateSlot, 0, translation);
        }

        // 1536 is 512 plus 1024, so a change to either depth or angle rewrites the packed
        // transform.
        if ((flags & 1536) != 0)
        {
            // Holds cosine and sine of the negated angle plus depth; for an angle of π/2 this is
            // (0, -1, depth), up to rounding.
            table.SetVector3(transformSlot, 0, new Vector32((float)MathUtil.Cos(0.0 - angle), (float)MathUtil.Sin(0.0 - angle), depth));
        }

        // 4160 is 4096 plus 64: either texture list changed.
        if ((flags & 4160) != 0)
        {
            var count = ColorTextures.Count;
            for (var i = 0; i < count; i++)
            {
                var colorTexture = ColorTextures.GetItem(i);
                var normalTexture = NormalTextures.GetItem(i);
                var textureFlags = colorTexture.GetFlags() | normalTexture.GetFlags();
                // 0x28 is 8 plus 32, the TileScale and TileSize bits of TerrainMaterialTexture,
                // tested on both textures at the same index.
                if ((textureFlags & 0x28) != 0)
                {
                    var settings = new FloatVector4(colorTexture.TileSize, normalTexture.TileSize, colorTexture.TileScale, normalTexture.TileScale);
                    table.SetVector4(settingsSlot, i, settings);
                }
            }
        }

        if ((flags & 0x20) != 0)
        {
            table.SetVector3(heightBlendSlot, 0, heightBlend);
        }

        var displacementChanged = false;
        // Texture bindings are rewritten on force even when unchanged; plain value parameters are
        // not.
        if (force || (flags & 1) != 0)
        {
            table.SetTexture(displacementSlot, 0, displacementMap);
            displacementChanged = true;
        }

        if (force || (flags & 8) != 0)
        {
            table.SetTexture(displacementSlot, 1, displacementNormalMap);
            displacementChanged = true;
        }

        // The info vector combines the mode with each map's OffsetZ, using 0 for a missing map, so
        // it is refreshed when either map or the mode changes.
        displacementChanged |= (flags & 2) != 0;
        if (displacementChanged)
        {
            table.SetVector4(displacementInfoSlot, 0, Converter.Convert(displacementMode, displacementMap?.OffsetZ ?? 0, displacementNormalMap?.OffsetZ ?? 0));
        }

        if ((flags & 4) != 0)
        {
            table.SetVector2(displacementSettingsSlot, 0, displacementRange);
        }

        if ((flags & 0x10) != 0)
        {
            table.SetFloat(gridLinesSlot, 0, gridLines);
        }

        var slotsChanged = false;
        // Bit 4 on any active slot marks a layer assignment change; one such slot is enough to
        // rewrite ids and weights and to rebind every slot's textures below.
        for (var j = 0; j < slotCount; j++)
        {
            var slot = Slots.GetItem(j);
            var slotFlags = slot.GetFlags();
            if ((slotFlags & 4) == 0L)
            {
                continue;
            }

            slotsChanged = true;
            break;
        }

        if (slotsChanged)
        {
            var index0 = Slots.GetItem(0).Index;
            var index1 = Slots.GetItem(1).Index;
            var index2 = Slots.GetItem(2).Index;
            var index3 = Slots.GetItem(3).Index;
            table.SetVector4(idsSlot, 0,
                new FloatVector4(index0, index1, index2, index3));
            // A weight is 1 for each slot holding a non-negative index and 0 otherwise; indices
            // (3, -1, 5, -1) give weights (1, 0, 1, 0).
            table.SetVector4(weightsSlot, 0,
                new FloatVector4((index0 >= 0) ? 1 : 0, (index1 >= 0) ? 1 : 0, (index2 >= 0) ? 1 : 0, (index3 >= 0) ? 1 : 0));
        }

        var count2 = slotCount;
        for (var k = 0; k < count2; k++)
        {
            var slot = Slots.GetItem(k);
            var slotFlags = slot.GetFlags();
            if ((slotFlags & 8) != 0)
            {
                // Per-slot values sit at element k of four-entry arrays: bit 8 for UV scale, bit 1
                // for the first tint, bit 2 for the second.
                table.SetVector2(normalScaleSlot, k, slot.UvScale);
            }

            if ((slotFlags & 1) != 0)
            {
                table.SetVector4(blendHSlot, k,
                    new FloatVector4(slot.Tint.R, slot.Tint.G, slot.Tint.B, slot.Tint.A));
            }

            if ((slotFlags & 2) != 0)
            {
                table.SetVector4(blendVSlot, k,
                    new FloatVector4(slot.SecondaryTint.R, slot.SecondaryTint.G, slot.SecondaryTint.B, slot.SecondaryTint.A));
            }

            // When assignments change, every slot rebinds with force, so a slot now pointing at a
            // different list entry gets both maps written even if that entry raised no bit.
            var rebind = force || slotsChanged;
            var textureIndex = slot.Index;
            // Color-list pairs go at 2k and 2k + 1, and normal-list pairs follow after all color
            // pairs. With slotCount 4, slot 1 binds at 2 and 3, then at 10 and 11, and slot 3 ends
            // at 14 and 15, the last of the 16 registered entries.
            var position = k * 2;
            if (rebind || (flags & 0x40) != 0L)
            {
                BindTextures(table, rebind, textureIndex, position, ColorTextures);
            }

            position += 2 * slotCount;
            if (rebind || (flags & 0x1000) != 0L)
            {
                BindTextures(table, rebind, textureIndex, position, NormalTextures);
            }
        }
    }

    public override long GetFlags()
    {
        // Each child list adds its given bit (64, 4096 or 2048) to the mask, which Upload tests to
        // decide on texture and slot work.
        return base.GetFlags() | ColorTextures.FlagOrDefault(64L) | NormalTextures.FlagOrDefault(4096L) | Slots.FlagOrDefault(2048L);
    }

    public override void SetAllFlags(bool value)
    {
        base.SetAllFlags(value);
        ColorTextures.SetAllFlags(value);
        NormalTextures.SetAllFlags(value);
        Slots.SetAllFlags(value);
    }

    public override void Release()
    {
        // Clearing through the setters raises the map bits, so a later Upload writes the null
        // bindings.
        DisplacementMap = null;
        DisplacementNormalMap = null;
        ColorTextures.Release();
        NormalTextures.Release();
        Slots.Release();
    }

    public override void BindBuffer(ITableSource table, int options = 0)
    {
        // Options layout: bits 0 to 2 give the active slot count and bit 3 skips the displacement
        // parameters; for example 4 | 8 = 12 gives four slots and no displacement.
        slotCount = options & 7;
        var skipDisplacement = (options & 8) != 0;
        settingsSlot = table.Register(LayerKind.Vector4, "g_materialSettings", 64);
        originSlot = table.Register(LayerKind.Vector3, "g_materialOrigin", 2);
        translateSlot = table.Register(LayerKind.Vector3, "g_materialTranslate");
        transformSlot = table.Register(LayerKind.Vector3, "g_materialTransform");
        gridLinesSlot = table.Register(LayerKind.Float, "g_materialGridLines");
        idsSlot = table.Register(LayerKind.Vector4, "g_materialIds");
        weightsSlot = table.Register(LayerKind.Vector4, "g_materialWeights");
        // Sixteen entries hold an albedo and a normal map for the color-list and normal-list
        // texture of up to four slots.
        materialSlot = table.Register(LayerKind.Texture, "g_material", 16);
        normalScaleSlot = table.Register(LayerKind.Vector2, "g_normalScale", 4);
        blendHSlot = table.Register(LayerKind.Vector4, "g_materialBlendH", 4);
        blendVSlot = table.Register(LayerKind.Vector4, "g_materialBlendV", 4);
        if (skipDisplacement)
        {
            displacementInfoSlot = -1;
            heightBlendSlot = -1;
            displacementSettingsSlot = -1;
            displacementSlot = -1;
            // Returning here leaves the four displacement handles at -1.
            return;
        }

        displacementInfoSlot = table.Register(LayerKind.Vector4, "g_displacementInfo");
        heightBlendSlot = table.Register(LayerKind.Vector3, "g_materialHeightBlend");
        displacementSettingsSlot = table.Register(LayerKind.Vector2, "g_displacementSettings");
        displacementSlot = table.Register(LayerKind.Texture, "g_displacement", 2);
    }

    private void BindTextures(ITableSource table, bool force, int index, int position, FixedList<TerrainMaterialTexture> list)
    {
        IGridSlice albedo;
        IGridSlice normal;
        long textureFlags;
        // A negative index means the slot is empty; its null maps are bound only under force,
        // because no texture bit can be raised for it.
        if (index < 0)
        {
            albedo = null;
            normal = null;
            textureFlags = 0L;
        }
        else
        {
            var texture = list.GetItem(index);
            albedo = texture.AlbedoMap;
            normal = texture.NormalMap;
            textureFlags = texture.GetFlags();
        }

        // Bits 1 and 4 match the AlbedoMap and NormalMap setters of TerrainMaterialTexture; the
        // albedo goes to position and the normal map to position + 1.
        if (force || (textureFlags & 1) != 0)
        {
            table.SetTexture(materialSlot, position, albedo);
        }

        if (force || (textureFlags & 4) != 0)
        {
            table.SetTexture(materialSlot, position + 1, normal);
        }
    }
}
