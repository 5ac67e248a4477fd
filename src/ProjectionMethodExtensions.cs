internal static class ProjectionMethodExtensions
{
   /// <summary>
   /// Interpolate takes latitude first, then longitude, both in radians.
   /// </summary>
   [HotPath]
   public static Point2 ProjectCoords(this IRangeValue transform, LatLon coords)
   {
      return transform.Interpolate(coords.LatitudeRadians, coords.LongitudeRadians);
   }

   [HotPath]
   public static Point2 ProjectPoint(this IRangeValue transform, Point2 point)
   {
      return transform.Extrapolate(point.X, point.Y);
   }
}
