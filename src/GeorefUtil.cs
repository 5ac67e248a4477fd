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
		// The size is scaled by π/4. For example, a size of 4 gives bounds of ±π.
		size *= 0.7853981633974483;
		return Rect2d.FromCorners(0.0 - size, 0.0 - size, size, size);
	}

	[HotPath]
	public static string CompassPoint(double bearing, int precision = 1)
	{
		// A precision of 1, 2 or 3 gives a step of 8, 4 or 2 in the 16-entry table, that is 2, 4
		// or 8 points. A precision of 4 uses all 16.
		int step = 1 << 4 - precision;
		int index = step * (int)MathUtil.lxf(LatLon.NormalizeBearing(bearing, true) / (22.5 * step), 0);
		// Masking with 0xF wraps an index of 16 back to "N".
		return compassPoints[index & 0xF];
	}

	[HotPath]
	public static double AngleDifference(double first, double second)
	{
		// The difference of two radian angles is converted to degrees and then normalised.
		return LatLon.NormalizeLongitude(MathUtil.lxf(first, second) * 57.29577951308232, false);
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
		return sourceRaster.Bind(targetRaster, options);
	}

	private static bool UnitsEqual(UnitOfMeasure first, UnitOfMeasure second)
	{
		if (first.UnitType == second.UnitType)
		{
			return MathUtil.apry(first.Factor, second.Factor);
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
		// Two objects registered under the same key count as equal even when their contents
		// differ.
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
		// Bits 2 and 4 of Flags must match for the geographic parts to count as equal.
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
		// Only bit 1 of Flags is compared for the vertical part.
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
		double num = n * n;
		double num2 = num * n;
		double num3 = n / 3.0 + 31.0 * num / 180.0 + 517.0 * num2 / 5040.0;
		double num4 = 23.0 * num / 360.0 + 251.0 * num2 / 3780.0;
		double num5 = 761.0 * num2 / 45360.0;
		return new DoubleVector4(1.0, num3, num4, num5);
	}

	[HotPath]
	internal static DoubleVector4 MeridianSeriesInverse(double n)
	{
		double num = n * n;
		double num2 = num * n;
		double num3 = num * num;
		double num4 = n / 2.0 + 5.0 * num / 24.0 + num2 / 12.0 + 13.0 * num3 / 360.0;
		double num5 = 7.0 * num / 48.0 + 29.0 * num2 / 240.0 + 811.0 * num3 / 11520.0;
		double num6 = 7.0 * num2 / 120.0 + 81.0 * num3 / 1120.0;
		double num7 = 4279.0 * num3 / 161280.0;
		return new DoubleVector4(num4, num5, num6, num7);
	}

	[HotPath]
	internal static DoubleVector4 ProjectionSeries(double scale, double e2)
	{
		double num = e2 * e2;
		double num2 = num * e2;
		double num3 = scale * (1.0 - e2 / 4.0 - 3.0 * num / 64.0 - 5.0 * num2 / 256.0);
		double num4 = 0.0 - scale * (3.0 * e2 / 8.0 + 3.0 * num / 32.0 + 45.0 * num2 / 1024.0);
		double num5 = scale * (15.0 * num / 256.0 + 45.0 * num2 / 1024.0);
		double num6 = 0.0 - scale * (35.0 * num2 / 3072.0);
		return new DoubleVector4(num3, num4, num5, num6);
	}

	[HotPath]
	internal static DoubleVector4 ConformalSeries(double e2)
	{
		double num = MathUtil.lxx(1.0 - e2);
		num = (1.0 - num) / (1.0 + num);
		e2 = num * num;
		double num2 = e2 * num;
		double num3 = e2 * e2;
		double num4 = 3.0 * num / 2.0 - 27.0 * num2 / 32.0;
		double num5 = 21.0 * e2 / 16.0 - 55.0 * num3 / 32.0;
		double num6 = 151.0 * num2 / 96.0;
		double num7 = 1097.0 * num3 / 512.0;
		return new DoubleVector4(num4, num5, num6, num7);
	}

	[HotPath]
	internal static double NormalizeLongitude(double angle)
	{
		// Values within 5e-15 of ±π snap to ±π and keep their sign, so a rounding error does not
		// flip a longitude across the seam.
		if (MathUtil.lxf(MathUtil.lxf(angle) - Math.PI) < 5E-15)
		{
			if (angle < 0.0)
			{
				return 0.0 - Math.PI;
			}
			return Math.PI;
		}
		// This wraps by only one full turn, so it assumes an input within (-3π, 3π).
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
		return series.Dot(angle, MathUtil.lxt(2.0 * angle), MathUtil.lxt(4.0 * angle), MathUtil.lxt(6.0 * angle));
	}

	[HotPath]
	internal static double ApplyInverseSeries(double angle, DoubleVector4 series)
	{
		return angle + series.Dot(MathUtil.lxt(2.0 * angle), MathUtil.lxt(4.0 * angle), MathUtil.lxt(6.0 * angle), MathUtil.lxt(8.0 * angle));
	}

	[HotPath]
	internal static double IsometricLatitude(double sinLatitude, double eccentricity)
	{
		double num = eccentricity * eccentricity;
		double num2 = eccentricity * sinLatitude;
		// A zero eccentricity would divide by zero; using 1 as the divisor keeps the sphere case
		// finite.
		return (1.0 - num) * (sinLatitude / (1.0 - num * sinLatitude * sinLatitude) - MathUtil.lxs((1.0 - num2) / (1.0 + num2)) / ((eccentricity != 0.0) ? (2.0 * eccentricity) : 1.0));
	}
}
