using System;

/// <summary>
/// A heightmap that passes its source through unchanged and keeps a link to the parent layer it
/// belongs to.
/// </summary>
internal sealed class LinkedHeightmap : HeightmapBase, ILinkedLayer
{
    internal LinkedHeightmap([Borrowed] ILayerCanvas source)
        : base(source)
    {
        Link(source);
    }

    [Owner]
    public ILayerCanvas Parent { get; set; }

    public override ConfigValue ToConfig() => Source.ToConfig();
}
