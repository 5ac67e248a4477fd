/// <summary>The <see cref="ILayerState"/> view of a brush, in terms of its own members.</summary>
internal abstract partial class Brush
{
    /// <summary>The layers the brush writes.</summary>
    public BufferOptions Options => WriteLayers;

    bool ILayerState.IsEnabled => HasArea;

    int ILayerState.Depth => Width;

    int ILayerState.Version => Height;

    bool ILayerState.IsLocked => HasOutline;

    bool ILayerState.IsHidden => IsUniform;

    BufferOptions ILayerState.Flags => ReadLayers;

    BufferOptions ILayerState.DefaultFlags => WriteLayers;

    ILayerState ILayerState.Copy()
    {
        return Normalize();
    }

    ILayerState ILayerState.Intersect(ILayerState other)
    {
        return Overlay(other);
    }
}
