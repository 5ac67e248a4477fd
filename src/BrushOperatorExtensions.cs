/// <summary>
/// Extension methods that wrap a selector in a new node: Translate in an AdjustNode, Blend in a
/// CombineNode, Contour in a ContourNode, Wrap in a ModulateNode and Shade in a ShadeNode.
/// Translate returns the selector unchanged when both offsets are 0, and Contour does so when
/// inside and outside are both 0.
/// </summary>
internal static class BrushOperatorExtensions
{
  public static ISelector Translate(this ISelector selector, int dx, int dy = 0, bool wrap = false)
  {
    if (dx == 0 && dy == 0)
    {
      return selector;
    }
    return new AdjustNode(selector, dx, dy, wrap);
  }
  public static ISelector Blend(this ISelector selector, ISelector other, ColorOperation mode = ColorOperation.Normal)
  {
    return new CombineNode(selector, other, mode);
  }
  public static ISelector Contour(this ISelector selector, Priority3 value, ContourRange range, long inside = 0L,
    long outside = 0L, int thickness = 0, int offset = 0)
  {
    if (outside == 0L && inside == 0L)
    {
      return selector;
    }
    return new ContourNode(selector, value, range, offset, outside, inside, thickness);
  }
  public static ISelector Wrap(this ISelector selector)
  {
    return new ModulateNode(selector);
  }
  public static ISelector Shade(this ISelector selector, long light, long dark, double azimuth, double elevation,
    double exaggeration, double intensity = 1d)
  {
    return new ShadeNode(selector, light, dark, azimuth, elevation, exaggeration, intensity);
  }
}
