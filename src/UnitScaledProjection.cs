internal sealed class UnitScaledProjection : ProjectionBase2
{
   readonly UnitOfMeasure su;

   /// <summary>
   /// X comes from longitude and Y from latitude, matching the other projections.
   /// </summary>
   public override Point2 Interpolate(double lat, double lon) =>
      new Point2(
         su.ConvertFrom(lon, null),
         su.ConvertFrom(lat, null));

   public override Point2 Extrapolate(double east, double north) =>
      new Point2(
         su.ConvertTo(east, null),
         su.ConvertTo(north, null));

   internal UnitScaledProjection(UnitOfMeasure u)
   {
      su = u;
   }
}
