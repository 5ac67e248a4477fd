using System;

/// <summary>
/// The per-layer drawing state of a terrain view: the LOD selectors of the layer's three texture
/// slots and the batches that write the layer's patches.
/// </summary>
internal sealed class DrawCommand : IComparable<DrawCommand>
{
    public readonly TerrainView view;
    public readonly TerrainLayer2 layer;
    public readonly LodSelector[] selectors;
    public readonly LodSelector colorLayer;
    public readonly LodSelector edgeLayer;
    public readonly LodSelector imageryLayer;
    public readonly LodSelector overlayLayer;

    /// <summary>
    /// Set by Start; nodes still unused after a frame's update are removed.
    /// </summary>
    public bool isUsed;

    public DrawCommand(TerrainView view, TerrainLayer2 layer)
    {
        this.view         = view;
        this.layer        = layer;
        // Only texture layers sample their three slots; the view skips nodes without selectors.
        this.selectors    = layer.Kind == TerrainLayerKind.Imagery
                ? new LodSelector[] { new LodSelector(), new LodSelector(), new LodSelector() }
                : null;
        this.colorLayer   = new LodSelector();
        this.edgeLayer    = new LodSelector();
        this.imageryLayer = new LodSelector();
        this.overlayLayer = new LodSelector();
    }

    public TerrainLayer2 Layer
    {
        get { return this.layer; }
    }

    public LodSelector[] Samples
    {
        get { return this.selectors; }
    }

    /// <summary>
    /// Marks the node as used this frame and rebuilds the batch of the layer's kind.
    /// </summary>
    public void Start()
    {
        this.isUsed = true;

        switch(this.layer.Kind)
        {
            case TerrainLayerKind.Color:
                this.colorLayer.Flush();
                break;
            case TerrainLayerKind.Terrain:
                this.edgeLayer.Flush();
                break;
            case TerrainLayerKind.Imagery:
                this.imageryLayer.Flush();
                break;
            case TerrainLayerKind.Overlay:
                this.overlayLayer.Flush();
                break;
        }
    }

    /// <summary>
    /// Empties every batch, for a layer that is no longer drawn.
    /// </summary>
    public void Finish()
    {
        this.colorLayer.Reset();
        this.edgeLayer.Reset();
        this.imageryLayer.Reset();
        this.overlayLayer.Reset();

        if(this.selectors != null)
        {
            foreach(LodSelector selector in this.selectors)
            {
                selector.Reset();
            }
        }
    }

    public int CompareTo(DrawCommand other)
    {
        return this.layer.CompareTo(other.layer);
    }
}
