/// <summary>
/// Converts longitude and latitude into the given unit for X and Y with ConvertFrom, and back with
/// ConvertTo, treating the two axes independently.
/// </summary>
internal sealed class UnitScaledProjection : ProjectionMethodBase
{
   readonly UnitOfMeasure unit;

   public override Point2 Interpolate(double lat, double lon) =>
      new Point2(
         unit.ConvertFrom(lon, null),
         unit.ConvertFrom(lat, null));

   public override Point2 Extrapolate(double east, double north) =>
      new Point2(
         unit.ConvertTo(east, null),
         unit.ConvertTo(north, null));

   internal UnitScaledProjection(UnitOfMeasure unit)
   {
      this.unit = unit;
   }
}
