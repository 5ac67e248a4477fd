/// <summary>
/// Creates a RenderTarget for a state's Options, taking width and height from Version and Depth
/// when passed as 0; returns null when the state has no options.
/// </summary>
internal static class BrushRegionExtensions
{
  public static RenderTarget ToRegion(this ILayerState state, int width = 0, int height = 0)
  {
    if (state.Options == BufferOptions.None)
    {
      return null;
    }
    if (width == 0)
    {
      width = state.Version;
    }
    if (height == 0)
    {
      height = state.Depth;
    }
    return new RenderTarget(width, height, state.Options);
  }
}
