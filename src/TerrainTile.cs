/*
 * Gathers what one terrain tile renders with: layers mirrored in the chunk's layer list, objects,
 * primitives, bounds, decals and an occluder. Layers are sorted lazily: adding or removing one
 * sets layersDirty, and GetLayer and DominantLayerIndex sort before reading. Adding or removing a
 * primitive or object ignores duplicates and missing items and attaches to or detaches from
 * bounds. ApplyMaterial reruns the search only when bounds reports a new version.
 */
using System;

/// <summary>
/// Utility class for collecting and managing objects for rendering terrain tiles.
/// </summary>
internal sealed partial class TerrainTile : DisposableBase
{
    [Indexed]
    public TerrainChunk Chunk
    {
        get
        {
            return chunk;
        }
    }

    [Indexed]
    public MinDistanceQuery Heightmap
    {
        get
        {
            return heightmap;
        }
    }

    [Indexed]
    public GeocentricTransform Physics
    {
        get
        {
            return physics;
        }
    }

    public int LayerCount
    {
        get
        {
            return layers.Length;
        }
    }

    public int DominantLayerIndex
    {
        get
        {
            // Walks the sorted layers from last to index 1, leaving index 0 as the fallback. An
            // enabled blending layer with the Impossible tint wins at once. Other such layers OR
            // their SortOrder into mask until it equals fullLayerMask; for example, orders 1 and 2
            // reach a full mask of 3.
            SortLayers();
            int mask = 0;

            for (int i = layers.Length - 1; i > 0; i--)
            {
                TerrainLayer2 layer = layers.GetAt(i);

                if (layer.IsEnabled && layer.ShouldBlend)
                {
                    if (layer.Tint.Equals(UnitMap.Impossible))
                    {
                        return i;
                    }

                    mask |= layer.SortOrder;

                    if (mask == fullLayerMask)
                    {
                        return i;
                    }
                }
            }

            return 0;
        }
    }

    [Indexed]
    public TerrainLayer2 ActiveLayer
    {
        get
        {
            return activeLayer;
        }
    }

    [Indexed]
    public SwitchState TerrainType
    {
        get
        {
            return bounds.Model.Layer.State;
        }
    }

    [Indexed]
    public IPlaybackSource Bounds
    {
        get
        {
            return bounds;
        }
    }

    public int ObjectCount
    {
        get
        {
            return objects.Count;
        }
    }

    [Indexed]
    public RayIntersector Occluder
    {
        get
        {
            return occluder;
        }
    }

    public int AttachmentCount
    {
        get
        {
            return attachments.Count;
        }
    }

    [Indexed]
    public HorizonTracker Decals
    {
        get
        {
            return decals;
        }
    }

    public void AddPrimitive(TerrainPrimitive primitive)
    {
        // Duplicates change nothing, and the version moves only on a real addition.
        if (!primitives.Add(primitive))
        {
            return;
        }

        primitiveVersion++;
        AttachExtensions.TryAttach(primitive, bounds);
    }

    public void RemovePrimitive(TerrainPrimitive primitive)
    {
        if (!primitives.Remove(primitive))
        {
            return;
        }

        primitiveVersion++;
        primitive.Detach();
    }

    public TerrainLayer2 CreateLayer(int order, TerrainLayerKind kind)
    {
        // The order is clamped to -999..999 and becomes the layer's opacity, which is its primary
        // sort key.
        TerrainLayer2 layer = new TerrainLayer2(this, MathUtil.Clamp(order, -999f, 999f), kind);
        layers.Add(layer);
        layersDirty = true;
        chunk.layers.Add(layer);
        return layer;
    }

    public TerrainLayer2 GetLayer(int index)
    {
        SortLayers();
        return layers.GetAt(index);
    }

    public void RemoveLayer(TerrainLayer2 layer)
    {
        // Only texture layers can be removed here; other kinds and unknown layers are ignored.
        if (layer.Kind != TerrainLayerKind.Texture || !layers.Remove(layer))
        {
            return;
        }

        layersDirty = true;
        chunk.layers.Remove(layer);
        layer.Dispose();
    }

    public void AddObject(TerrainObject item)
    {
        if (!objects.Add(item))
        {
            return;
        }

        AttachExtensions.TryAttach(item, bounds);
    }

    public TerrainObject GetObject(int index)
    {
        return objects.GetAt(index);
    }

    public void RemoveObject(TerrainObject item)
    {
        if (!objects.Remove(item))
        {
            return;
        }

        item.Detach();
    }

    public TerrainAttachment GetAttachment(int index)
    {
        return attachments.GetAt(index);
    }

    protected override void ReleaseResources()
    {
        if (materialBuffer != null)
        {
            materialBuffer.Dispose();
            materialBuffer = null;
        }

        if (shadowBuffer != null)
        {
            shadowBuffer.Dispose();
            shadowBuffer = null;
        }

        if (layers != null)
        {
            // This tile's layers leave the chunk's list before they are disposed.
            chunk.layers.RemoveRange(layers);
            DisposableHelper<TerrainLayer2>.DisposeList(layers);
            layers = null;
        }

        if (bounds != null)
        {
            // Decals and occluder are detached before the bounds they hang on are disposed.
            decals.Detach();
            occluder.Detach();
            bounds.Dispose();
            bounds = null;
        }

        if (chunk != null)
        {
            chunk.Dispose();
            chunk = null;
        }

        if (physics != null)
        {
            physics.Reset();
            physics = null;
        }

        search = null;
        primitives = null;
        heightmap = null;
        physics = null;
        objectIndex = null;
        primitiveIndex = null;
        activeLayer = null;
        objects = null;
        occluder = null;
        attachments = null;
        attachmentIndex = null;
        decals = null;
        base.ReleaseResources();
    }

    internal void ApplyMaterial(MeshMarks marks)
    {
        if (search == null)
        {
            marks.CopyFrom(null);
            return;
        }

        int version = bounds.Version;

        // The search runs again only after bounds changed its version; otherwise the cached end
        // layer is copied.
        if (searchVersion != version)
        {
            searchVersion = version;
            search.EndLayer.CopyFrom(null);
            search.Apply();
        }

        marks.CopyFrom(search.EndLayer);
    }

    private void SortLayers()
    {
        if (!layersDirty)
        {
            return;
        }

        layersDirty = false;
        // Sorting happens only after a layer was added or removed since the last sort.
        DefaultComparers<TerrainLayer2>.Sort(layers, 0, -1);
    }

    internal void SetFilter(IVector filter)
    {
        if (bounds != null)
        {
            bounds.Options = bounds.Options.Remove(filter);
        }
    }
}
