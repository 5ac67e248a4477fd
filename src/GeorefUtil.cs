/*
 * Stateless helpers for georeferencing: compass names for bearings, angle and longitude
 * normalization, projection setup between two sourced rasters, equality tests for coordinate
 * systems, and truncated series in the flattening or eccentricity. The series builders each return
 * four coefficients, which ApplySeries or ApplyInverseSeries combine with sines of multiples of an
 * angle.
 */
using System;

internal static class GeorefUtil
{
	private static readonly string[] compassPoints = new string[16]
	{
		"N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW",
		"SW", "WSW", "W", "WNW", "NW", "NNW"
	};

	[HotPath]
	public static Rect2d ToBounds(double size)
	{
		// Scales the size by pi/4. For example, a size of 2 gives a square from −1.5708 to 1.5708
		// on both axes, centered on the origin.
		size *= 0.7853981633974483;
		return Rect2d.FromCorners(0.0 - size, 0.0 - size, size, size);
	}

	[HotPath]
	public static string CompassPoint(double bearing, int precision = 1)
	{
		// A precision of 1, 2 or 3 gives a step of 8, 4 or 2 in the 16-entry table, that is 2, 4
		// or 8 points. A precision of 4 uses all 16.
		int step = 1 << 4 - precision;
		// Example: a normalized bearing of 350 with precision 4 gives step 1 and 350 / 22.5 =
		// 15.56, which rounds to 16, and the mask & 0xF wraps index 16 to 0, N. A bearing of 100
		// with precision 2 gives step 4, round(100 / 90) = 1 and index 4, E.
		int index = step * (int)MathUtil.Round(LatLon.NormalizeBearing(bearing, true) / (22.5 * step), 0);
		return compassPoints[index & 0xF];
	}

	[HotPath]
	public static double AngleDifference(double first, double second)
	{
		// Converts the radian difference to degrees before normalizing, so the result is in
		// degrees.
		return LatLon.NormalizeLongitude(MathUtil.Difference(first, second) * 57.29577951308232, false);
	}

	public static ITransformSource CreateProjection(ISourced source, ISourced target, ICopyable options = null)
	{
		Raster sourceRaster = source.Source;
		if (sourceRaster == null)
		{
			throw GeorefException.Create("GeorefUtil.Projection", "no source geo-reference");
		}
		Raster targetRaster = target.Source;
		if (targetRaster == null)
		{
			throw GeorefException.Create("GeorefUtil.Projection", "no target geo-reference");
		}
		// Both sides must carry a raster; a missing one raises a GeorefException that names which
		// side was missing.
		return sourceRaster.Bind(targetRaster, options);
	}

	private static bool UnitsEqual(UnitOfMeasure first, UnitOfMeasure second)
	{
		if (first.UnitType == second.UnitType)
		{
			// Units match when they share a unit type and their factors are close, so tiny
			// rounding differences between factors do not break equality.
			return MathUtil.AreClose(first.Factor, second.Factor);
		}
		return false;
	}

	internal static bool ObjectsEqual(INamedItem first, INamedItem second)
	{
		if (first == second)
		{
			return true;
		}
		if (first == null || second == null)
		{
			return false;
		}
		IItemCatalog catalog = GeoRegistry.Current;
		GeoObjectRef firstKey = catalog.Locate(first);
		GeoObjectRef other = catalog.Locate(second);
		// Two objects registered under equal keys count as equal without comparing their contents;
		// otherwise the test falls back to Equals.
		if (firstKey != null && other != null && firstKey.Equals(other))
		{
			return true;
		}
		return first.Equals(second);
	}

	internal static bool GeorefsEqual(CoordinateSystem first, CoordinateSystem second)
	{
		if (ObjectsEqual(first, second))
		{
			return true;
		}
		if (first.Geographic == null || second.Geographic == null)
		{
			return false;
		}
		// The systems must agree on the flag bits selected by mask 6, then on the geographic
		// object and on its unit.
		if (((int)first.Flags & 6) != ((int)second.Flags & 6))
		{
			return false;
		}
		if (!first.Geographic.Equals((INamedItem)second.Geographic))
		{
			return false;
		}
		if (!UnitsEqual(first.GeographicUnit, second.GeographicUnit))
		{
			return false;
		}
		return true;
	}

	internal static bool ProjectedEqual(CoordinateSystem first, CoordinateSystem second)
	{
		if (ObjectsEqual(first, second))
		{
			return true;
		}
		if (first.Vertical == null || second.Vertical == null)
		{
			return false;
		}
		// The same pattern as GeorefsEqual, but using mask 1, the vertical object and the vertical
		// unit.
		if (((int)first.Flags & 1) != ((int)second.Flags & 1))
		{
			return false;
		}
		if (!first.Vertical.Equals((INamedItem)second.Vertical))
		{
			return false;
		}
		if (!UnitsEqual(first.VerticalUnit, second.VerticalUnit))
		{
			return false;
		}
		return true;
	}

	[HotPath]
	internal static DoubleVector4 MeridianSeriesForward(double n)
	{
		double n2 = n * n;
		double n3 = n2 * n;
		// The coefficients are polynomials in n up to n³. With n = 0 the result is (1, 0, 0, 0),
		// so ApplySeries returns the angle unchanged.
		double c2 = n / 3.0 + 31.0 * n2 / 180.0 + 517.0 * n3 / 5040.0;
		double c4 = 23.0 * n2 / 360.0 + 251.0 * n3 / 3780.0;
		double c6 = 761.0 * n3 / 45360.0;
		return new DoubleVector4(1.0, c2, c4, c6);
	}

	[HotPath]
	internal static DoubleVector4 MeridianSeriesInverse(double n)
	{
		double n2 = n * n;
		double n3 = n2 * n;
		double n4 = n2 * n2;
		// Four sine coefficients up to n⁴. With n = 0 they are all 0, and ApplyInverseSeries then
		// returns the angle itself.
		double c2 = n / 2.0 + 5.0 * n2 / 24.0 + n3 / 12.0 + 13.0 * n4 / 360.0;
		double c4 = 7.0 * n2 / 48.0 + 29.0 * n3 / 240.0 + 811.0 * n4 / 11520.0;
		double c6 = 7.0 * n3 / 120.0 + 81.0 * n4 / 1120.0;
		double c8 = 4279.0 * n4 / 161280.0;
		return new DoubleVector4(c2, c4, c6, c8);
	}

	[HotPath]
	internal static DoubleVector4 ProjectionSeries(double scale, double e2)
	{
		double e4 = e2 * e2;
		double e6 = e4 * e2;
		// With e2 = 0 this gives (scale, 0, 0, 0), so ApplySeries returns scale times the angle.
		double c0 = scale * (1.0 - e2 / 4.0 - 3.0 * e4 / 64.0 - 5.0 * e6 / 256.0);
		double c2 = 0.0 - scale * (3.0 * e2 / 8.0 + 3.0 * e4 / 32.0 + 45.0 * e6 / 1024.0);
		double c4 = scale * (15.0 * e4 / 256.0 + 45.0 * e6 / 1024.0);
		double c6 = 0.0 - scale * (35.0 * e6 / 3072.0);
		return new DoubleVector4(c0, c2, c4, c6);
	}

	[HotPath]
	internal static DoubleVector4 ConformalSeries(double e2)
	{
		double e1 = MathUtil.Sqrt(1.0 - e2);
		// e2 is reused below to hold e1², with e1 = (1 − √(1 − e2)) / (1 + √(1 − e2)). For a
		// sphere e1 is 0, so every coefficient is 0.
		e1 = (1.0 - e1) / (1.0 + e1);
		e2 = e1 * e1;
		double e1Pow3 = e2 * e1;
		double e1Pow4 = e2 * e2;
		double c2 = 3.0 * e1 / 2.0 - 27.0 * e1Pow3 / 32.0;
		double c4 = 21.0 * e2 / 16.0 - 55.0 * e1Pow4 / 32.0;
		double c6 = 151.0 * e1Pow3 / 96.0;
		double c8 = 1097.0 * e1Pow4 / 512.0;
		return new DoubleVector4(c2, c4, c6, c8);
	}

	[HotPath]
	internal static double NormalizeLongitude(double angle)
	{
		// Values within 5e-15 of ±pi snap to pi with the input's sign, so both ends of the range
		// are kept. Otherwise at most one 2pi shift is applied, so inputs should lie within ±3pi;
		// for example, 4 becomes 4 − 2pi ≈ −2.283.
		if (MathUtil.Abs(MathUtil.Abs(angle) - Math.PI) < 5E-15)
		{
			if (angle < 0.0)
			{
				return 0.0 - Math.PI;
			}
			return Math.PI;
		}
		if (angle < 0.0 - Math.PI)
		{
			return angle + (Math.PI * 2.0);
		}
		if (angle > Math.PI)
		{
			return angle - (Math.PI * 2.0);
		}
		return angle;
	}

	[HotPath]
	internal static double ApplySeries(double angle, DoubleVector4 series)
	{
		// Combines c0 times the angle with c2 sin 2a, c4 sin 4a and c6 sin 6a through Dot.
		return series.Dot(angle, MathUtil.Sin(2.0 * angle), MathUtil.Sin(4.0 * angle), MathUtil.Sin(6.0 * angle));
	}

	[HotPath]
	internal static double ApplyInverseSeries(double angle, DoubleVector4 series)
	{
		// Unlike ApplySeries, keeps the angle itself and adds the four sine terms from sin 2a to
		// sin 8a.
		return angle + series.Dot(MathUtil.Sin(2.0 * angle), MathUtil.Sin(4.0 * angle), MathUtil.Sin(6.0 * angle), MathUtil.Sin(8.0 * angle));
	}

	[HotPath]
	internal static double IsometricLatitude(double sinLatitude, double eccentricity)
	{
		double e2 = eccentricity * eccentricity;
		double eSin = eccentricity * sinLatitude;
		// Zero eccentricity would divide by zero, so the divisor becomes 1. The log term is then
		// log 1 = 0, and the result is just sinLatitude.
		return (1.0 - e2) * (sinLatitude / (1.0 - e2 * sinLatitude * sinLatitude) - MathUtil.Log((1.0 - eSin) / (1.0 + eSin)) / ((eccentricity != 0.0) ? (2.0 * eccentricity) : 1.0));
	}
}
