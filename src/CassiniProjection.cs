/*
 * Maps latitude and longitude to easting and northing on the ellipsoid with truncated power series
 * in the longitude offset times cos(latitude), and inverts them through a footpoint latitude. The
 * constructor precomputes a forward series, an inverse series and qs, the forward value at the
 * origin latitude. Interpolate subtracts qs so the origin on the central meridian lands on (x0,
 * y0), and Extrapolate adds it back before inverting.
 */
using System;


/// <summary>
/// A 'Cassini' projection.
/// </summary>
internal sealed class CassiniProjection : ProjectionMethodBase
{
   readonly double A;
   readonly DoubleVector4 series;
   readonly double e2;
   readonly double x0;
   readonly double y0;
   readonly double q0;
   readonly double qs;
   readonly DoubleVector4 inverse;


   public override Boolean IsInRange(double lat, double lon) =>
      IsOutOfLatitude(lat) || IsOutOfLongitude(lon, q0);

   public override Point2 Interpolate(double lat, double lon)
   {
      double t, c, cs, cu, n;
      double tanB = Math.Tan(lat);
      c = Math.Cos(lat);
      cs = GeorefUtil.NormalizeLongitude(lon - q0) * c;
      cu = cs * cs;
      // c first holds cos(lat) and is squared here, so 1 − c below is sin²(lat) and n is A/√(1 −
      // e2·sin²(lat)).
      c *= c;
      t = e2 * c / (1 - e2);
      n = A / Math.Sqrt(1 - e2 * (1 - c));
      double tt = tanB * tanB;
      return new Point2(x0 + n * cs * (1 - cu * tt * (1.0 / 6.0 + (8 - tt + 8 * t) * cu / 120.0)), y0 + (GeorefUtil.ApplySeries(lat, series) - qs + n * tanB * cu * (0.5 + (5 - tt + 6 * t) * cu / 24.0)));
   }

   public override Point2 Extrapolate(double east, double north)
   {
      // Footpoint latitude: the latitude whose forward series value equals the northing offset
      // plus qs, found with the inverse series after dividing by series.X.
      double phi1 = GeorefUtil.ApplyInverseSeries((qs + north - y0) / series.X, inverse);
      double s2 = MathUtil.Square(Math.Sin(phi1));
      double n1 = A / Math.Sqrt(1 - e2 * s2);
      double r1 = A * (1 - e2) / Math.Pow(1 - e2 * s2, 1.5);
      double d = (east - x0) / n1;
      double d2 = d * d;
      double tan1 = Math.Tan(phi1);
      double t1 = MathUtil.Square(tan1);
      return new Point2(GeorefUtil.NormalizeLongitude(q0 + d * (1 - t1 * d2 * (1.0 / 3.0 - (1 + 3 * t1) * d2 / 15.0)) / Math.Cos(phi1)), phi1 - n1 * tan1 / r1 * d2 * (0.5 - (1 + 3 * t1) * d2 / 24.0));
   }

   public override String ToString() => "Cassini";

   internal CassiniProjection(Ellipsoid ellipsoid, IMeasurer parameters)
   {
      A = ellipsoid.SemiMajorAxisValue;
      e2 = ellipsoid.EccentricitySquared;
      x0 = parameters.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
      y0 = parameters.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
      q0 = parameters.Measure(SlotIndex.CentralMeridian, UnitOfMeasure.Radian);
      double lat0 = parameters.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
      series = GeorefUtil.ProjectionSeries(A, e2);
      qs = GeorefUtil.ApplySeries(lat0, series);
      inverse = GeorefUtil.ConformalSeries(e2);
   }
}
