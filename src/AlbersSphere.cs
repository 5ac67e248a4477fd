/*
 * Spherical form of the conic equal-area mapping, where sin(latitude) replaces the ellipsoid's q
 * so every step is closed-form. The constructor derives n, C and the apex offset ρ0 from the two
 * standard parallels and the origin. Interpolate and Extrapolate use only these and the false
 * offsets.
 */
using System;


/// <summary>
/// An 'Albers_Sphere' projection.
/// </summary>
internal sealed class AlbersSphere : ProjectionMethodBase
{
   readonly double A;
   readonly double C;
   readonly double x0;
   readonly double y0;
   readonly double lon0;
   readonly double n;
   readonly double K;
   readonly double ρ0;


   public override Boolean IsInRange(double lat, double lon) =>
      IsOutOfLatitude(lat) || IsOutOfLongitude(lon, lon0, Math.PI / 2);

   public override Point2 Interpolate(double lat, double lon)
   {
      double θ = n * GeorefUtil.NormalizeLongitude(lon - lon0);
      // On the sphere, 2·sin(lat) takes the place of the isometric latitude used in the ellipsoidal
      // form.
      double ρ = A * Math.Sqrt(C - 2 * n * Math.Sin(lat)) / n;
      // With the constructor example n = 1/2, C = 1, ρ0 = 2A, the point lat = 0, lon = lon0 gives
      // θ = 0 and ρ = 2A, so northing is y0 + 2A − 2A = y0.
      return new Point2(x0 + ρ * Math.Sin(θ), y0 + ρ0 - ρ * Math.Cos(θ));
   }

   public override Point2 Extrapolate(double east, double north)
   {
      // The cone's apex sits at (x0, y0 + ρ0), so both offsets are measured from it.
      double θ = Math.Atan((east - x0) / (ρ0 - north + y0));
      double ρ = GeometryUtil.Hypot(east - x0, ρ0 - north + y0);
      // Because K = n²/A², ρ²·K equals C − 2n·sin(lat), so q recovers sin(lat) and Asin returns
      // the latitude.
      double q = (C - ρ * ρ * K) / (2 * n);
      return new Point2(GeorefUtil.NormalizeLongitude(lon0 + θ / n), Math.Asin(q));
   }

   public override String ToString() => "Albers_Sphere";

   internal AlbersSphere(Ellipsoid ellipsoid, IMeasurer parameters)
   {
      A = ellipsoid.SemiMajorAxisValue;
      double lat0 = parameters.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
      double lat1 = parameters.Measure(SlotIndex.StandardParallel1, UnitOfMeasure.Radian);
      double lat2 = parameters.Measure(SlotIndex.StandardParallel2, UnitOfMeasure.Radian);
      lon0 = parameters.Measure(SlotIndex.CentralMeridian, UnitOfMeasure.Radian);
      x0 = parameters.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
      y0 = parameters.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
      double sin0 = Math.Sin(lat0);
      double sin1 = Math.Sin(lat1);
      double sin2 = Math.Sin(lat2);
      double cos1 = Math.Cos(lat1);
      double cos2 = Math.Cos(lat2);
      // Needs sin2 ≠ sin1. For example, lat1 = 0 and lat2 = π/2 give n = 1/2 and C = 1, and with
      // lat0 = 0 this gives ρ0 = 2A.
      n = (cos1 * cos1 - cos2 * cos2) / (2 * (sin2 - sin1));
      K = n * n / A / A;
      C = cos1 * cos1 + 2 * n * sin1;
      ρ0 = A * Math.Sqrt(C - 2 * n * sin0) / n;
   }
}
