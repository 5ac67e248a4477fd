/*
 * Maps latitude to northing through a series in n up to the seventh power, scaled by a, and
 * longitude to easting linearly with scale ακ. Extrapolate inverts the latitude series with a
 * second series in e1. The constructor stores n = EccentricitySquared and its powers, m0 and the
 * powers of e1, so both directions only read fields.
 */
using System;


internal sealed class TransverseMercator : ProjectionMethodBase
{
   readonly double a;
   readonly double x0;
   readonly double y0;
   readonly double q0;
   readonly double n;
   readonly double n2;
   readonly double n3;
   readonly double n4;
   readonly double n5;
   readonly double n6;
   readonly double n7;
   readonly double m0;
   readonly double m1;
   readonly double m2;
   readonly double m3;
   readonly double m4;
   readonly double m5;
   readonly double m6;
   readonly double m7;
   readonly double ακ;


   public override Point2 Interpolate(double lat, double lon)
   {
      double x = 0;
      x += lat * (1 - n / 4 - 3 * n2 / 64 - 5 * n3 / 256 - 175 * n4 / 16384 - 441 * n5 / 65536 - 4851 * n6 / 1048576 - 14157 * n7 / 4194304);
      x -= Math.Sin(2 * lat) * (3 * n / 8 + 3 * n2 / 32 + 45 * n3 / 1024 + 105 * n4 / 4096 + 2205 * n5 / 131072 + 6237 * n6 / 524288 + 297297 * n7 / 33554432);
      x += Math.Sin(4 * lat) * (15 * n2 / 256 + 45 * n3 / 1024 + 525 * n4 / 16384 + 1575 * n5 / 65536 + 155925 * n6 / 8388608 + 495495 * n7 / 33554432);
      x -= Math.Sin(6 * lat) * (35 * n3 / 3072 + 175 * n4 / 12288 + 3675 * n5 / 262144 + 13475 * n6 / 1048576 + 385385 * n7 / 33554432);
      x += Math.Sin(8 * lat) * (315 * n4 / 131072 + 2205 * n5 / 524288 + 43659 * n6 / 8388608 + 189189 * n7 / 33554432);
      x -= Math.Sin(10 * lat) * (693 * n5 / 1310720 + 6237 * n6 / 5242880 + 297297 * n7 / 167772160);
      x += Math.Sin(12 * lat) * (1001 * n6 / 8388608 + 11011 * n7 / 33554432);
      x -= Math.Sin(14 * lat) * (6435 * n7 / 234881024);
      // With n = 0 every sine term vanishes and x = a·lat, so northing is y0 + a·lat.
      x *= a;
      return new Point2(x0 + ακ * GeorefUtil.NormalizeLongitude(lon - q0), y0 + x);
   }

   public override Point2 Extrapolate(double east, double north)
   {
      // m0 is the linear coefficient of the forward series times a, so this is a first estimate of
      // latitude that the sine terms then correct.
      double θ = (north - y0) / m0;
      double x = Math.Sin(2 * θ) * (1.5 * m1 - 27.0 / 32.0 * m3 + 269.0 / 512.0 * m5 - 6607.0 / 24576.0 * m7);
      x += Math.Sin(4 * θ) * (1.3125 * m2 - 1.71875 * m4 + 6759.0 / 4096.0 * m6);
      x += Math.Sin(6 * θ) * (151.0 / 96.0 * m3 - 417.0 / 128.0 * m5 + 87963.0 / 20480.0 * m7);
      x += Math.Sin(8 * θ) * (1097.0 / 512.0 * m4 - 15543.0 / 2560.0 * m6);
      x += Math.Sin(10 * θ) * (8011.0 / 2560.0 * m5 - 69119.0 / 6144.0 * m7);
      x += Math.Sin(12 * θ) * (293393.0 / 61440.0 * m6);
      x += Math.Sin(14 * θ) * (6845701.0 / 860160.0 * m7);
      x += θ;
      return new Point2(GeorefUtil.NormalizeLongitude(q0 + (east - x0) / ακ), x);
   }

   public override String ToString() => "Equirectangular";

   internal TransverseMercator(Ellipsoid ellipsoid, IMeasurer parameters)
   {
      a = ellipsoid.SemiMajorAxisValue;
      n = ellipsoid.EccentricitySquared;
      double lat1 = parameters.Measure(SlotIndex.StandardParallel1, UnitOfMeasure.Radian);
      q0 = parameters.Measure(SlotIndex.CentralMeridian, UnitOfMeasure.Radian);
      x0 = parameters.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
      y0 = parameters.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
      n2 = n * n;
      n3 = n2 * n;
      n4 = n2 * n2;
      n5 = n3 * n2;
      n6 = n3 * n3;
      n7 = n4 * n3;
      m0 = a * (1 - n / 4 - 3 * n2 / 64 - 5 * n3 / 256 - 175 * n4 / 16384 - 441 * n5 / 65536 - 4851 * n6 / 1048576 - 14157 * n7 / 4194304);
      double e1 = Math.Sqrt(1 - n);
      // e1 = (1 − √(1 − n))/(1 + √(1 − n)); n = 0 gives e1 = 0, so every correction vanishes and
      // Extrapolate returns θ, matching the forward case.
      e1 = (1 - e1) / (1 + e1);
      m1 = e1;
      m2 = e1 * e1;
      m3 = m2 * e1;
      m4 = m2 * m2;
      m5 = m3 * m2;
      m6 = m3 * m3;
      m7 = m4 * m3;
      // The prime vertical radius times cos(lat1) is the radius of the parallel circle at lat1,
      // which sets the easting per radian of longitude.
      ακ = ellipsoid.PrimeVerticalRadius(lat1) * Math.Cos(lat1);
   }
}
