/*
 * Maps latitude and longitude in radians to easting and northing on a cone around the ellipsoid,
 * and back. The constructor reads the origin, both standard parallels, the central meridian and
 * the false offsets once. It folds them into n, C and the origin radius ρ0, which Interpolate and
 * Extrapolate then only read.
 */
using System;


/// <summary>
/// An 'Albers' projection.
/// </summary>
internal sealed class AlbersEqualArea : ProjectionMethodBase
{
   readonly double A;
   readonly DoubleVector4 series;
   readonly double C;
   readonly double e;
   readonly double e2;
   readonly double x0;
   readonly double y0;
   /// <summary>
   /// Holds the central meridian in radians, not a radius; ρ0 below is the radius at the origin
   /// latitude.
   /// </summary>
   readonly double rho0;
   readonly double n;
   readonly double K2;
   readonly double K;
   readonly double ρ0;


   public override Boolean IsInRange(double lat, double lon) =>
      IsOutOfLatitude(lat) || IsOutOfLongitude(lon, rho0);

   public override Point2 Interpolate(double lat, double lon)
   {
      double θ = n * GeorefUtil.NormalizeLongitude(lon - rho0);
      double ρ = A * Math.Sqrt(C - n * GeorefUtil.IsometricLatitude(Math.Sin(lat), e)) / n;
      return new Point2(x0 + ρ * Math.Sin(θ), y0 + ρ0 - ρ * Math.Cos(θ));
   }

   public override Point2 Extrapolate(double east, double north)
   {
      double θ = Math.Atan((east - x0) / (ρ0 - north + y0));
      double ρ = GeometryUtil.Hypot(east - x0, ρ0 - north + y0);
      // Since K2 = n²/A², (C − ρ²·K2)/n solves ρ = A·√(C − n·q)/n for q; the divisor depends only
      // on the eccentricity, and ApplySeries turns the angle into latitude.
      double β = Math.Asin((C - ρ * ρ * K2) / n / (1 - (1 - e2) * K * Math.Log((1 - e) / (1 + e))));
      return new Point2(GeorefUtil.NormalizeLongitude(rho0 + θ / n), GeorefUtil.ApplySeries(β, series));
   }

   public override String ToString() => "Albers";

   internal AlbersEqualArea(Ellipsoid ellipsoid, IMeasurer parameters)
   {
      A = ellipsoid.SemiMajorAxisValue;
      e = ellipsoid.Eccentricity;
      e2 = ellipsoid.EccentricitySquared;
      double lat0 = parameters.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
      double lat1 = parameters.Measure(SlotIndex.StandardParallel1, UnitOfMeasure.Radian);
      double lat2 = parameters.Measure(SlotIndex.StandardParallel2, UnitOfMeasure.Radian);
      rho0 = parameters.Measure(SlotIndex.CentralMeridian, UnitOfMeasure.Radian);
      x0 = parameters.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
      y0 = parameters.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
      series = GeorefUtil.MeridianSeriesForward(ellipsoid.EccentricitySquared);
      // On a sphere e is 0, so K is set to 0 instead of dividing by zero.
      K = e == 0 ? 0 : 1 / (2 * e);
      double sin1 = Math.Sin(lat1);
      double sin2 = Math.Sin(lat2);
      double q0 = GeorefUtil.IsometricLatitude(Math.Sin(lat0), e);
      double q1 = GeorefUtil.IsometricLatitude(sin1, e);
      double q2 = GeorefUtil.IsometricLatitude(sin2, e);
      double m1 = Math.Cos(lat1) / Math.Sqrt(1 - e2 * MathUtil.Square(sin1));
      double m2 = Math.Cos(lat2) / Math.Sqrt(1 - e2 * MathUtil.Square(sin2));
      // Needs the two standard parallels to give different q, or the division is by zero.
      n = (m1 * m1 - m2 * m2) / (q2 - q1);
      K2 = n * n / A / A;
      C = m1 * m1 + n * q1;
      ρ0 = A * Math.Sqrt(C - n * q0) / n;
   }
}
