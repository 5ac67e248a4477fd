/*
 * Spherical form of the azimuthal equal-area mapping, with the same polar and oblique branches as
 * the ellipsoidal one. Here qp is 2, yd is a and d is 1, and the inverse latitude is returned
 * directly instead of through a series. The constructor chooses polar from the origin latitude and
 * fixes the origin's sine and cosine; Interpolate and Extrapolate only read these fields.
 */
using System;


/// <summary>
/// A 'Lambert_Azimuthal_Equa_Area_Sphere' projection.
/// </summary>
internal sealed class LambertAzimuthalEqualAreaSphere : ProjectionMethodBase
{
   readonly double a;
   readonly double K2;
   readonly double cosb1;
   readonly double d;
   readonly double x0;
   readonly double y0;
   readonly double q0;
   readonly int polar;
   readonly double yd;
   readonly double sinb1;


   public override Boolean IsInRange(double lat, double lon) =>
      polar != 0 ? IsOutOfLatitude(lat, Math.PI / 2 * polar) : IsOutOfLatitude(lat) || IsOutOfLongitude(lon, q0);

   public override Point2 Interpolate(double lat, double lon)
   {
      double B, p, sinB, cosB;
      // Eccentricity 0 is passed, and the oblique branch below divides q by 1 where the
      // ellipsoidal form divides by qp.
      double q = GeorefUtil.IsometricLatitude(Math.Sin(lat), 0);
      lon = GeorefUtil.NormalizeLongitude(lon - q0);
      double sinLon = Math.Sin(lon);
      double cosLon = Math.Cos(lon);

      if(polar != 0)
      {
         // For polar = 1 the radius a·√(2 − 2q) falls to zero as q approaches 1.
         double rho = a * Math.Sqrt(2 - 2 * polar * q);
         return new Point2(x0 + rho * sinLon, y0 - polar * rho * cosLon);
      }
      else
      {
         B = Math.Asin(q / 1);
         sinB = Math.Sin(B);
         cosB = Math.Cos(B);
         p = yd * Math.Sqrt(2 / (1 + sinb1 * sinB + cosb1 * cosB * cosLon));
         return new Point2(x0 + p * d * cosB * sinLon, y0 + p / d * (cosb1 * sinB - sinb1 * cosB * cosLon));
      }
   }

   public override Point2 Extrapolate(double east, double north)
   {
      east -= x0;
      north -= y0;

      if(polar != 0)
      {
         double rho = GeometryUtil.Hypot(east, north);
         return new Point2(
            GeorefUtil.NormalizeLongitude(q0 + Math.Atan2(east, -polar * north)),
            polar * Math.Abs(Math.Asin(1 - rho * rho / K2)));
      }
      else
      {
         double rho = GeometryUtil.Hypot(east / d, d * north);
         double B = 2 * Math.Asin(rho / yd / 2);
         double cosB = Math.Cos(B);
         double sinB = Math.Sin(B);
         double Q;
         // At the centre rho is zero and the general formula would divide by it; there B = 0, so Q
         // = asin(sinb1) = lat1, and Atan2(0, 0) = 0 returns longitude q0.
         if(MathUtil.AreClose(rho, 0))
            Q = Math.Asin(cosB * sinb1);
         else
            Q = Math.Asin(cosB * sinb1 + d * north * sinB * cosb1 / rho);
         return new Point2(
            GeorefUtil.NormalizeLongitude(q0 + Math.Atan2(east * sinB, d * (rho * cosb1 * cosB - d * north * sinb1 * sinB))),
            Q);
      }
   }

   public override String ToString() =>
      polar > 0 ? "LambertAzimuthal_NorthPole_Sphere" :
      polar < 0 ? "LambertAzimuthal_SouthPole_Sphere" :
      "LambertAzimuthal_Sphere";

   internal LambertAzimuthalEqualAreaSphere(Ellipsoid ellipsoid, IMeasurer parameters)
   {
      a = ellipsoid.SemiMajorAxisValue;
      double lat1 = parameters.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
      q0 = parameters.Measure(SlotIndex.CentralMeridian, UnitOfMeasure.Radian);
      x0 = parameters.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
      y0 = parameters.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
      if(lat1 <= -Math.PI / 2)
         polar = -1;
      else if(lat1 >= Math.PI / 2)
         polar = 1;
      else
         polar = 0;
      double b1 = Math.Asin(Math.Sin(lat1));
      cosb1 = Math.Cos(b1);
      sinb1 = Math.Sin(b1);
      // On the sphere qp = 2, so yd = a·√(qp/2) = a.
      yd = a;
      // Here b1 equals lat1, so d = 1 for any non-polar origin.
      d = a * Math.Cos(lat1) / (yd * cosb1);
      K2 = 2 * a * a;
   }
}
