/// <summary>
/// Groups a collection of textures to represent prepared texture samples.
/// </summary>
internal sealed partial class TerrainLayerBindings : DisposableBase
{
    public TileOrientation Blend
    {
        get
        {
            return blend;
        }
        set
        {
            blend = value;
        }
    }

    public float Threshold
    {
        get
        {
            return threshold;
        }
    }

    /// <summary>
    /// Clears all samplers.
    /// </summary>
    public void UnbindAll()
    {
        foreach (TerrainLayerBinding binding in slots)
        {
            binding.Unbind();
        }
    }

    /// <summary>
    /// Access individual samplers.
    /// </summary>
    public TerrainLayerBinding Slot(int index)
    {
        // Valid indices are 0..2; any other index throws from the array access.
        return slots[index];
    }

    protected override void ReleaseResources()
    {
        // Unbinding first detaches every binding from the chunk instances and disposes its texture
        // before the array itself is disposed.
        UnbindAll();

        if (slots != null)
        {
            DisposableHelper<TerrainLayerBinding>.DisposeArray(slots);
            slots = null;
        }

        base.ReleaseResources();
    }

    internal TerrainLayerBindings(TerrainLayer2 layer) : base(false)
    {
        blend = TileOrientation.Identity;
        // Always three slots, matching the 0..2 loops in TerrainChunk.AddInstance and
        // TerrainLayer2.AverageWeight.
        slots = new TerrainLayerBinding[3];

        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = new TerrainLayerBinding(layer);
        }
    }
}
