/*
 * Maps latitude and longitude to an azimuthal equal-area plane on the ellipsoid, and back, with a
 * separate closed form when the origin is a pole. The constructor sets polar to −1, 0 or 1 from
 * the origin latitude and precomputes qp, the origin's B sine and cosine, yd, d and K2. The
 * oblique paths work through B = asin(q/qp), and the inverse latitude goes through ApplySeries.
 * Note that qs holds the eccentricity and lat0 the central meridian.
 */
using System;


/// <summary>
/// A 'Lambert_Azimuthal_Equa_Area' projection.
/// </summary>
internal sealed class LambertAzimuthalEqualArea : ProjectionMethodBase
{
   readonly double A;
   readonly DoubleVector4 series;
   readonly double K2;
   readonly double cosb1;
   readonly double d;
   readonly double qs;
   readonly double x0;
   readonly double y0;
   readonly double lat0;
   readonly int polar;
   readonly double qp;
   readonly double yd;
   readonly double sinb1;


   public override Boolean IsInRange(double lat, double lon) =>
      polar != 0 ? IsOutOfLatitude(lat, Math.PI / 2 * polar) : IsOutOfLatitude(lat) || IsOutOfLongitude(lon, lat0);

   public override Point2 Interpolate(double lat, double lon)
   {
      double p;
      double q = GeorefUtil.IsometricLatitude(Math.Sin(lat), qs);
      lon = GeorefUtil.NormalizeLongitude(lon - lat0);
      double sinLon = Math.Sin(lon);
      double cosLon = Math.Cos(lon);
      double sinB, cosB;

      if(polar != 0)
      {
         // For polar = 1 and lat = π/2, q equals qp, which the constructor computes from a sine of
         // 1, so rho is 0 and the point maps to (x0, y0).
         double rho = A * Math.Sqrt(qp - polar * q);
         return new Point2(x0 + rho * sinLon, y0 - polar * rho * cosLon);
      }
      double B = Math.Asin(q / qp);
      sinB = Math.Sin(B);
      cosB = Math.Cos(B);
      p = yd * Math.Sqrt(2 / (1 + sinb1 * sinB + cosb1 * cosB * cosLon));
      return new Point2(x0 + p * d * cosB * sinLon, y0 + p / d * (cosb1 * sinB - sinb1 * cosB * cosLon));
   }

   public override Point2 Extrapolate(double east, double north)
   {
      east -= x0;
      north -= y0;
      double rho;

      if(polar != 0)
      {
         rho = GeometryUtil.Hypot(east, north);
         return new Point2(
            GeorefUtil.NormalizeLongitude(lat0 + Math.Atan2(east, -polar * north)),
            GeorefUtil.ApplySeries(polar * Math.Abs(Math.Asin(1 - rho * rho / K2)), series));
      }
      rho = GeometryUtil.Hypot(east / d, d * north);
      double B = 2 * Math.Asin(rho / yd / 2);
      double Q;
      double cosB = Math.Cos(B);
      double sinB = Math.Sin(B);
      // At the projection centre rho is zero and the general formula would divide by it; there B =
      // 0, so cosB = 1 and Q reduces to asin(sinb1).
      if(MathUtil.AreClose(rho, 0))
         Q = Math.Asin(cosB * sinb1);
      else
         Q = Math.Asin(cosB * sinb1 + d * north * sinB * cosb1 / rho);
      return new Point2(
         GeorefUtil.NormalizeLongitude(lat0 + Math.Atan2(east * sinB, d * (rho * cosb1 * cosB - d * north * sinb1 * sinB))),
         GeorefUtil.ApplySeries(Q, series));
   }

   public override String ToString() =>
      polar > 0 ? "LambertAzimuthal_NorthPole" :
      polar < 0 ? "LambertAzimuthal_SouthPole" :
      "LambertAzimuthal";

   internal LambertAzimuthalEqualArea(Ellipsoid ellipsoid, IMeasurer parameters)
   {
      A = ellipsoid.SemiMajorAxisValue;
      qs = ellipsoid.Eccentricity;
      double lat1 = parameters.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
      lat0 = parameters.Measure(SlotIndex.CentralMeridian, UnitOfMeasure.Radian);
      x0 = parameters.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
      y0 = parameters.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
      // An origin latitude at or past ±π/2 selects the polar forms; any other selects the oblique
      // form.
      if(lat1 <= -Math.PI / 2)
         polar = -1;
      else if(lat1 >= Math.PI / 2)
         polar = 1;
      else
         polar = 0;
      double sin1 = Math.Sin(lat1);
      double q1 = GeorefUtil.IsometricLatitude(sin1, qs);
      qp = GeorefUtil.IsometricLatitude(1, qs);
      double b1 = Math.Asin(q1 / qp);
      cosb1 = Math.Cos(b1);
      sinb1 = Math.Sin(b1);
      yd = A * Math.Sqrt(qp / 2);
      d = A * Math.Cos(lat1) / Math.Sqrt(1 - MathUtil.Square(qs * sin1)) / (yd * cosb1);
      series = GeorefUtil.MeridianSeriesForward(ellipsoid.EccentricitySquared);
      K2 = qs == 0 ? A * A : A * A * (1 - (1 - qs * qs) / 2 / qs * Math.Log((1 - qs) / (1 + qs)));
   }
}
