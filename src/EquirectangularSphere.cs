/*
 * Maps longitude linearly to easting and latitude linearly to northing on a sphere of radius a,
 * and inverts both by division. Easting is scaled by ακ, set once from the standard parallel.
 */
using System;


/// <summary>
/// An 'Equirectangular_Sphere' projection.
/// </summary>
internal sealed class EquirectangularSphere : ProjectionMethodBase
{
   readonly double a;
   readonly double x0;
   readonly double y0;
   readonly double q0;
   readonly double ακ;


   public override Point2 Interpolate(double lat, double lon) =>
      new Point2(x0 + ακ * GeorefUtil.NormalizeLongitude(lon - q0), y0 + a * lat);

   public override Point2 Extrapolate(double east, double north) =>
      new Point2(GeorefUtil.NormalizeLongitude(q0 + (east - x0) / ακ), (north - y0) / a);

   public override String ToString() => "Equirectangular_Sphere";

   internal EquirectangularSphere(Ellipsoid ellipsoid, IMeasurer parameters)
   {
      a = ellipsoid.SemiMajorAxisValue;
      double lat1 = parameters.Measure(SlotIndex.StandardParallel1, UnitOfMeasure.Radian);
      q0 = parameters.Measure(SlotIndex.CentralMeridian, UnitOfMeasure.Radian);
      x0 = parameters.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
      y0 = parameters.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
      // For example, lat1 = π/3 gives ακ = a/2, so one radian of longitude spans half the distance
      // of one radian of latitude; lat1 = 0 gives equal scales.
      ακ = a * Math.Cos(lat1);
   }
}
