/*
 * One layer of a terrain tile, of kind Base, Color, Texture or Transition. The constructor creates
 * the part for its kind: a mask for Color, three texture slots for Texture, and an overlay for
 * Transition. IsUnused, ShouldBlend and Priority are derived from whether that part currently
 * holds content, with opacity -1000 acting as a marker for layer alpha. CompareTo orders layers by
 * opacity, then by label.
 */
using System;

/// <summary>
/// Tracks a single terrain texture or transition blend.
/// </summary>
internal sealed partial class TerrainLayer2 : DisposableBase
{
    static TerrainLayer2()
    {
        log = LogFactory.GetLogger("Solvedex.Engine.Components.TerrainLayer");
    }

    public TerrainLayerFlags Flags
    {
        get
        {
            return flags;
        }
        set
        {
            flags = value;
        }
    }

    public bool HasLayerAlpha
    {
        get
        {
            // Requires both the -1000 opacity marker and the texture option in the tile's layout;
            // CreateLayer clamps orders to -999..999, so a layer made there never carries the
            // marker.
            return opacity == -1000f && (tile.Bounds.Layout.Options & BufferOptions.Texture) != 0;
        }
    }

    public bool HasMask
    {
        get
        {
            if (mask == null)
            {
                return false;
            }

            // The mask is updated before its bits are read, and it counts as present when any bit
            // in either half is set.
            mask.Update();
            return (mask.LowBits | mask.HighBits) != 0;
        }
    }

    public bool HasOverlay
    {
        get
        {
            if (overlay == null)
            {
                return false;
            }

            // An overlay counts only with a texture and a colour that is not transparent.
            return overlay.Texture != null && !PackedColor.IsTransparent(overlay.Color);
        }
    }

    public bool HasTextures
    {
        get
        {
            if (textures == null)
            {
                return false;
            }

            // Any one of the three slots holding a source is enough.
            foreach (TerrainLayerBinding binding in textures.slots)
            {
                if (binding.HasTexture)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool IsUnused
    {
        get
        {
            // Each kind is unused when its own content is missing: Base without layer alpha, Color
            // without mask bits, Texture without any source, Transition without a visible overlay.
            if (kind == TerrainLayerKind.Base && !HasLayerAlpha)
            {
                return true;
            }

            if (kind == TerrainLayerKind.Color && !HasMask)
            {
                return true;
            }

            if (kind == TerrainLayerKind.Texture && !HasTextures)
            {
                return true;
            }

            if (kind == TerrainLayerKind.Transition && !HasOverlay)
            {
                return true;
            }

            return false;
        }
    }

    public bool ShouldBlend
    {
        get
        {
            if (opacity == -1000f)
            {
                return true;
            }

            if (HasMask)
            {
                return true;
            }

            // Textures blend unless the blend orientation has its third flag set.
            if (HasTextures && !Textures.Blend.IsThirdSet)
            {
                return true;
            }

            return false;
        }
    }

    public int Priority
    {
        get
        {
            // Critical layers rank 0 before any other check. Otherwise mask content gives -1, and
            // textures give 1 only when the blend's first flag is set, else -1. Layer alpha gives
            // -1, and anything else gives 0.
            if ((flags & TerrainLayerFlags.Critical) != 0)
            {
                return 0;
            }

            if (HasMask)
            {
                return -1;
            }

            if (HasTextures)
            {
                return !Textures.Blend.IsFirstSet ? -1 : 1;
            }

            if (HasLayerAlpha)
            {
                return -1;
            }

            return 0;
        }
    }

    public LayerMask Mask
    {
        get
        {
            return mask;
        }
    }

    public string Label
    {
        set
        {
            label = StringUtil.Normalize(value, null, true);
        }
    }

    public int SortOrder
    {
        get
        {
            return sortOrder;
        }
        set
        {
            sortOrder = value;
        }
    }

    public bool IsVisible
    {
        get
        {
            return isVisible;
        }
        set
        {
            isVisible = value;
        }
    }

    public UnitMap Tint
    {
        get
        {
            return tint;
        }
    }

    public LayerOverlay Overlay
    {
        get
        {
            return overlay;
        }
    }

    public float Opacity
    {
        get
        {
            return opacity;
        }
    }

    public TerrainLayerBindings Textures
    {
        get
        {
            return textures;
        }
    }

    public TerrainLayerKind Kind
    {
        get
        {
            return kind;
        }
    }

    public bool IsEnabled
    {
        get
        {
            return isEnabled;
        }
        set
        {
            isEnabled = value;
        }
    }

    public int CompareTo(TerrainLayer2 other)
    {
        int result;

        // Sorts ascending by opacity, with ties broken by label.
        if ((result = ArrayUtil.Compare(opacity, other.opacity)) != 0)
        {
            return result;
        }

        return StringUtil.Compare(label, other.label);
    }

    [HotPath]
    public int AverageWeight(TerrainView view)
    {
        // Uses the first draw command that belongs to this layer and averages, with integer
        // division, the Progress of each slot holding a texture. Progress values 30 and 45 give
        // 37. With no matching node or no textured slot, the result is 100.
        DrawCommand[] nodes = view.PatchNodes;

        // Find our own node.
        int total = 0;
        int count = 0;

        foreach (DrawCommand node in nodes)
        {
            if (node.Layer == this)
            {
                for (int slot = 0; slot < 3; slot++)
                {
                    if (node.Layer.Textures.Slot(slot).HasTexture)
                    {
                        total += node.Samples[slot].Progress;
                        count++;
                    }
                }

                break;
            }
        }

        if (count == 0)
        {
            return 100;
        }

        total /= count;

        return total;
    }

    protected override void ReleaseResources()
    {
        if (textures != null)
        {
            // Only the parts this layer created are disposed; the tile and mask references are
            // just dropped.
            textures.Dispose();
            textures = null;
        }

        if (overlay != null)
        {
            overlay.Dispose();
            overlay = null;
        }

        label = default(string);
        tile = default(TerrainTile);
        mask = default(LayerMask);
        base.ReleaseResources();
    }

    internal TerrainLayer2(TerrainTile owner, float layerOpacity, TerrainLayerKind layerKind) : base(false)
    {
        tile = owner;
        opacity = layerOpacity;
        kind = layerKind;

        if (layerKind == TerrainLayerKind.Color)
        {
            mask = new LayerMask();
        }

        if (layerKind == TerrainLayerKind.Texture)
        {
            textures = new TerrainLayerBindings(this);
        }

        if (layerKind == TerrainLayerKind.Transition)
        {
            overlay = new LayerOverlay();
        }

        // Impossible is the tint value that makes TerrainTile.DominantLayerIndex stop at this
        // layer.
        tint = UnitMap.Impossible;
        flags = 0;
        isEnabled = true;
    }
}
