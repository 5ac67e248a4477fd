/*
 * Spherical form of the same series mapping, where A·lat takes the place of the ellipsoidal
 * forward series. The inverse therefore needs no series: the footpoint latitude is (qs + north −
 * y0)/A. qs = A·lat0 is fixed in the constructor and shifts northing both ways.
 */
using System;


/// <summary>
/// A 'Cassini_Sphere' projection.
/// </summary>
internal sealed class CassiniSphere : ProjectionMethodBase
{
   readonly double A;
   readonly double x0;
   readonly double y0;
   readonly double q0;
   readonly double qs;


   public override Boolean IsInRange(double lat, double lon) =>
      IsOutOfLatitude(lat) || IsOutOfLongitude(lon, q0);

   public override Point2 Interpolate(double lat, double lon)
   {
      double tanB = Math.Tan(lat);
      double c = Math.Cos(lat);
      double cs = GeorefUtil.NormalizeLongitude(lon - q0) * c;
      double cu = cs * cs;
      double q = A * lat;
      double cs2 = tanB * tanB;
      // On the central meridian cs is 0, so easting is x0 and northing is y0 + A·(lat − lat0); lat
      // = lat0 lands on (x0, y0).
      return new Point2(x0 + A * cs * (1 - cu * cs2 * (1.0 / 6.0 + (8 - cs2) * cu / 120.0)), y0 + (q - qs + A * tanB * cu * (0.5 + (5 - cs2) * cu / 24.0)));
   }

   public override Point2 Extrapolate(double east, double north)
   {
      double c;
      // This is the footpoint latitude, which the d² terms below then correct.
      double lat = (qs + (north - y0)) / A;
      double d = (east - x0) / A;
      double d2 = d * d;
      double s = Math.Tan(lat);
      c = MathUtil.Square(s);
      return new Point2(GeorefUtil.NormalizeLongitude(q0 + d * (1 - c * d2 * (1.0 / 3.0 - (1 + 3 * c) * d2 / 15.0)) / Math.Cos(lat)), lat - A * s / A * d2 * (0.5 - (1 + 3 * c) * d2 / 24.0));
   }

   public override String ToString() => "Cassini_Sphere";

   internal CassiniSphere(Ellipsoid ellipsoid, IMeasurer parameters)
   {
      A = ellipsoid.SemiMajorAxisValue;
      x0 = parameters.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
      y0 = parameters.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
      q0 = parameters.Measure(SlotIndex.CentralMeridian, UnitOfMeasure.Radian);
      double lat0 = parameters.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
      qs = A * lat0;
   }
}
