/*
 * One of the three texture slots of a texture layer. Bind first calls Unbind, then resolves the
 * data through the chunk's source entry and reprojects it. It optionally stores the result in the
 * chunk's texture cache, then adds the binding to every chunk instance. Unbind removes it from
 * those instances, disposes the texture and resets the index and level to -1. HasTexture follows
 * the source alone.
 */
using System;

/// <summary>
/// Contains the detail for a terrain sampler.
/// </summary>
internal sealed partial class TerrainLayerBinding : DisposableBase
{
    /// <summary>
    /// Gets whether the sampler holds a source.
    /// </summary>
    public bool HasTexture
    {
        get
        {
            return source != null;
        }
    }

    public PyramidSourceData Texture
    {
        get
        {
            return texture;
        }
    }

    public void Unbind()
    {
        // Ownership and source are reset even when no texture is held.
        ownsSource = false;
        source = null;
        cacheLevel = -1;

        if (texture != null)
        {
            var chunks = layer.tile.Chunk.instances;

            for (int i = 0; i < chunks.Length; i++)
            {
                chunks.GetAt(i).RemoveBinding(this);
            }

            texture.Dispose();
            texture = null;
        }

        sourceIndex = -1;
    }

    /// <summary>
    /// Convert to final product for use.
    /// </summary>
    [Configure]
    public PyramidSourceData ResolveSource([Borrowed] PyramidSourceData data)
    {
        // Reads sourceIndex, so Bind must set it first; resampling is used only when both layer
        // states match the listed values, otherwise data is scaled to the entry's level.
        var entry = layer.tile.Chunk.sources[sourceIndex];

        if (data.Layer.State == 0 && layer.tile.Bounds.Layout.Layer.State == SwitchState.Position)
        {
            return PyramidExtensions.Resample(data, entry.Level, data.RenderTarget, true, true, 0);
        }

        return data.Scale(entry.Level);
    }

    /// <summary>
    /// Utilise texture and upload.
    /// </summary>
    public void Bind([Borrowed] PyramidSourceData data, int index, int level = -1, bool owns = true)
    {
        // Levels outside 0..1023 mean no caching; for example, 2000 becomes -1.
        if (level < 0 || level > 1023)
        {
            level = -1;
        }

        // The previous texture is removed from instances and disposed before it is replaced.
        Unbind();

        ownsSource = owns;
        var entry = layer.tile.Chunk.sources[index];
        // Set before ResolveSource, which reads it.
        sourceIndex = index;
        PyramidSourceData resolved = ResolveSource(data);
        source = resolved;
        cacheLevel = level;
        texture = PyramidExtensions.Reproject(resolved, entry.Projection);

        // The texture is cached only with a valid level and a chunk that has a cache.
        if (level != -1 && layer.tile.Chunk.textureCache != null)
        {
            texture = texture.SaveWith(layer.tile.Chunk.textureCache, level);
        }

        for (int i = 0; i < layer.tile.Chunk.instances.Length; i++)
        {
            layer.tile.Chunk.instances.GetAt(i).AddBinding(this);
        }
    }

    protected override void ReleaseResources()
    {
        if (texture != null)
        {
            texture.Dispose();
            texture = null;
        }

        layer = null;
        source = null;
        base.ReleaseResources();
    }

    internal TerrainLayerBinding(TerrainLayer2 owner) : base(false)
    {
        layer = owner;
        cacheLevel = -1;
        sourceIndex = -1;
    }
}
