/// <summary>
/// Passes coordinates through unchanged, putting longitude in X and latitude in Y, with one shared
/// instance.
/// </summary>
[Singleton]
internal sealed class IdentityProjection : ProjectionMethodBase
{
   internal static readonly IRangeValue Instance = new IdentityProjection();

   public override Point2 Interpolate(double lat, double lon) =>
      new Point2(lon, lat);

   public override Point2 Extrapolate(double east, double north) =>
      new Point2(east, north);
}
