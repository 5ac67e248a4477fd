using System;
using System.Numerics;

/// <summary>
/// Scalar arithmetic shared by the whole program: min/max/clamp, rounding and integer division,
/// tolerant comparisons, invalid-value tests and cubic interpolation.
/// </summary>
internal static class MathUtil
{
    public const double NaN = double.NaN;
    public const double Undefined = double.NaN;
    public const double InvalidDouble = double.NaN;
    public const float InvalidFloat = float.NaN;
    public const double Infinity = double.PositiveInfinity;
    public const double PositiveInfinity = double.PositiveInfinity;
    public const double NegativeInfinity = double.NegativeInfinity;
    public const double Epsilon = 1e-9;

    private const double Tolerance = 1e-9;
    private const float ToleranceF = 1e-6f;

    public static int Max(int a, int b) => a > b ? a : b;
    public static long Max(long a, long b) => a > b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static double Max(double a, double b) => a > b ? a : b;
    public static int Max(int a, int b, int c) => Max(Max(a, b), c);
    public static float Max(float a, float b, float c) => Max(Max(a, b), c);
    public static double Max(double a, double b, double c) => Max(Max(a, b), c);
    public static int Min(int a, int b) => a < b ? a : b;
    public static long Min(long a, long b) => a < b ? a : b;
    public static float Min(float a, float b) => a < b ? a : b;
    public static double Min(double a, double b) => a < b ? a : b;
    public static int Min(int a, int b, int c) => Min(Min(a, b), c);
    public static double Min(double a, double b, double c) => Min(Min(a, b), c);

    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static long Clamp(long value, long min, long max) => value < min ? min : value > max ? max : value;
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static double Clamp(double value, double min, double max) => value < min ? min : value > max ? max : value;
    /// <summary>A bias or direction clamped to -1, 0 or 1, so that only its sign remains.</summary>
    public static int Clamp(int value) => Clamp(value, -1, 1);
    public static float Clamp(float value) => Clamp(value, 0f, 1f);
    public static double Clamp(double value) => Clamp(value, 0.0, 1.0);
    public static float Clamp(float value, float min) => Max(value, min);
    public static double Clamp(double value, double min) => Max(value, min);
    public static int ClampToInt(long value) => (int)Clamp(value, int.MinValue, int.MaxValue);
    public static float Saturate(float value) => Clamp(value, 0f, 1f);
    public static double Saturate(double value) => Clamp(value, 0.0, 1.0);

    /// <summary>The rounded capacity, capped at the limit but never below the count.</summary>
    public static int Bound(int limit, int count, int rounded) => Max(count, Min(limit, rounded));

    public static int Limit(int minimum, int value) => Max(minimum, value);
    public static float Larger(float a, float b) => Max(a, b);

    public static int Abs(int value) => value < 0 ? -value : value;
    public static long Abs(long value) => value < 0 ? -value : value;
    public static float Abs(float value) => Math.Abs(value);
    public static double Abs(double value) => Math.Abs(value);
    public static int Sign(int value) => Math.Sign(value);
    public static int Sign(long value) => Math.Sign(value);
    public static int Sign(float value) => value > 0f ? 1 : value < 0f ? -1 : 0;
    public static int Sign(double value) => value > 0.0 ? 1 : value < 0.0 ? -1 : 0;
    public static int Square(int value) => value * value;
    public static long Square(long value) => value * value;
    public static float Square(float value) => value * value;
    public static double Square(double value) => value * value;
    public static double Sqr(double value) => value * value;

    public static float Sqrt(float value) => MathF.Sqrt(value);
    public static double Sqrt(double value) => Math.Sqrt(value);
    public static double Pow(double x, double y) => Math.Pow(x, y);
    public static double Exp(double value) => Math.Exp(value);
    public static double Log(double value) => Math.Log(value);
    public static double Log(double value, double newBase) => Math.Log(value, newBase);
    public static double Sin(double value) => Math.Sin(value);
    public static double Cos(double value) => Math.Cos(value);
    public static double Tan(double value) => Math.Tan(value);
    public static double Asin(double value) => Math.Asin(value);
    public static double Acos(double value) => Math.Acos(value);
    public static double Atan(double value) => Math.Atan(value);
    public static double Atan2(double y, double x) => Math.Atan2(y, x);
    public static float Sin(float value) => MathF.Sin(value);
    public static float Cos(float value) => MathF.Cos(value);
    public static float Tan(float value) => MathF.Tan(value);
    public static float Acos(float value) => MathF.Acos(value);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);

    /// <summary>Base-2 logarithm of a positive integer, rounded down.</summary>
    public static int Log2(int value) => value <= 0 ? -1 : BitOperations.Log2((uint)value);
    public static int Log2(long value) => value <= 0 ? -1 : BitOperations.Log2((ulong)value);
    public static double Log2(double value) => Math.Log2(value);

    public static double Floor(double value) => Math.Floor(value);
    public static int Floor(float value) => (int)MathF.Floor(value);
    public static long FloorToLong(double value) => (long)Math.Floor(value);
    public static int Ceiling(double value) => (int)Math.Ceiling(value);
    public static int Ceiling(float value) => (int)MathF.Ceiling(value);
    public static int Ceil(double value) => (int)Math.Ceiling(value);
    public static int Ceil(float value) => (int)MathF.Ceiling(value);
    public static int Round(double value) => (int)Math.Round(value, MidpointRounding.AwayFromZero);
    public static int Round(float value) => (int)MathF.Round(value, MidpointRounding.AwayFromZero);
    public static double Round(double value, int digits) => Math.Round(value, digits, MidpointRounding.AwayFromZero);
    public static long Quantize(double value) => (long)Math.Round(value, MidpointRounding.AwayFromZero);

    /// <summary>Floating remainder with the sign of the dividend (like the % operator).</summary>
    public static double Remainder(double value, double divisor) => value % divisor;

    /// <summary>Modulo whose result takes the sign of the divisor.</summary>
    public static double Mod(double value, double divisor)
    {
        double r = value % divisor;
        return r != 0.0 && (r < 0.0) != (divisor < 0.0) ? r + divisor : r;
    }

    public static int FloorDiv(int value, int divisor)
    {
        int q = value / divisor;
        return (value % divisor != 0 && (value < 0) != (divisor < 0)) ? q - 1 : q;
    }

    public static long FloorDiv(long value, long divisor)
    {
        long q = value / divisor;
        return (value % divisor != 0 && (value < 0) != (divisor < 0)) ? q - 1 : q;
    }

    public static int CeilDiv(int value, int divisor) => -FloorDiv(-value, divisor);
    public static long CeilDiv(long value, long divisor) => -FloorDiv(-value, divisor);
    public static int DivFloor(int value, int divisor) => FloorDiv(value, divisor);
    public static long DivFloor(long value, long divisor) => FloorDiv(value, divisor);
    public static int DivCeil(int value, int divisor) => CeilDiv(value, divisor);
    public static long DivCeil(long value, long divisor) => CeilDiv(value, divisor);

    /// <summary>Integer quotient; a zero divisor gives 0.</summary>
    public static int Divide(int value, int divisor) => divisor == 0 ? 0 : value / divisor;
    public static long Divide(long value, long divisor) => divisor == 0 ? 0 : value / divisor;
    public static long DivideUnsigned(long value, long divisor) => (long)((ulong)value / (ulong)divisor);
    public static long RemainderUnsigned(long value, long divisor) => (long)((ulong)value % (ulong)divisor);
    public static double SafeDivide(double value, double divisor, double fallback) => divisor == 0.0 ? fallback : value / divisor;
    public static int SafeDivide(int value, int divisor, int fallback) => divisor == 0 ? fallback : value / divisor;
    public static double ScaleFactor(double value) => value == 0.0 ? 0.0 : 1.0 / value;

    public static long NextPowerOfTwo(long value) => value <= 1 ? 1 : 1L << (BitOperations.Log2((ulong)(value - 1)) + 1);
    public static int NextPowerOfTwo(int value) => value <= 1 ? 1 : 1 << (BitOperations.Log2((uint)(value - 1)) + 1);
    public static int CeilingPowerOfTwo(int value) => NextPowerOfTwo(value);
    public static long CeilingPowerOfTwo(long value) => NextPowerOfTwo(value);
    public static int RoundUpToPowerOfTwo(int value) => NextPowerOfTwo(value);
    public static int HighestBitIndex(long value) => value == 0 ? -1 : 63 - BitOperations.LeadingZeroCount((ulong)value);

    public static bool IsPrime(int value)
    {
        if (value < 2)
            return false;
        if (value % 2 == 0)
            return value == 2;
        for (int d = 3; (long)d * d <= value; d += 2)
        {
            if (value % d == 0)
                return false;
        }
        return true;
    }

    /// <summary>Number of decimal digits of the magnitude (1 for 0).</summary>
    public static int DecimalDigitCount(long value)
    {
        ulong v = value < 0 ? (ulong)(-(value + 1)) + 1 : (ulong)value;
        int n = 1;
        while (v >= 10)
        {
            v /= 10;
            n++;
        }
        return n;
    }

    public static long Pow10(int exponent)
    {
        long r = 1;
        for (int i = 0; i < exponent; i++)
            r *= 10;
        return r;
    }

    /// <summary>The spacing of doubles at the value; at double.MaxValue the spacing below it, not infinity.</summary>
    public static double Ulp(double value) => Math.Abs(value) < double.MaxValue ? Math.BitIncrement(Math.Abs(value)) - Math.Abs(value) : Math.Abs(value) - Math.BitDecrement(Math.Abs(value));
    public static float Ulp(float value) => MathF.BitIncrement(MathF.Abs(value)) - MathF.Abs(value);

    public static bool IsNaN(double value) => double.IsNaN(value);
    public static bool IsNaN(float value) => float.IsNaN(value);
    public static bool IsFinite(double value) => double.IsFinite(value);
    public static bool IsFinite(float value) => float.IsFinite(value);
    public static bool IsInfinity(double value) => double.IsInfinity(value);
    public static bool IsPositiveInfinity(double value) => double.IsPositiveInfinity(value);
    public static bool IsNegativeInfinity(double value) => double.IsNegativeInfinity(value);
    public static bool IsInvalid(double value) => double.IsNaN(value);
    public static bool IsInvalid(float value) => float.IsNaN(value);
    public static bool IsValid(double value) => !double.IsNaN(value);
    public static bool IsDefined(double value) => !double.IsNaN(value);
    public static bool IsPositive(double value) => value > 0.0;

    public static bool AreClose(double a, double b) => Math.Abs(a - b) <= Tolerance * Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));
    public static bool AreClose(float a, float b) => MathF.Abs(a - b) <= ToleranceF * MathF.Max(1f, MathF.Max(MathF.Abs(a), MathF.Abs(b)));
    public static bool AreClose(double a, double b, double tolerance) => Math.Abs(a - b) <= tolerance;
    public static bool AreEqual(double a, double b) => AreClose(a, b);
    public static bool AreEqual(float a, float b) => AreClose(a, b);
    public static bool AlmostEqual(double a, double b) => AreClose(a, b);
    public static bool AlmostEqual(float a, float b) => AreClose(a, b);
    public static bool ApproxEquals(double a, double b) => AreClose(a, b);
    public static bool ApproxEquals(float a, float b) => AreClose(a, b);
    public static bool ApproximatelyEquals(double a, double b) => AreClose(a, b);
    public static bool ApproximatelyEquals(float a, float b) => AreClose(a, b);
    public static bool NearlyEqual(double a, double b) => AreClose(a, b);
    public static bool NearlyEqual(float a, float b) => AreClose(a, b);
    public static bool IsEqual(double a, double b) => AreClose(a, b);
    public static bool IsEqual(double a, double b, double tolerance) => Math.Abs(a - b) <= tolerance;
    public static bool IsNear(double a, double b) => AreClose(a, b);
    public static bool DiffersFrom(float a, float b) => !AreClose(a, b);
    public static bool DiffersFrom(double a, double b) => !AreClose(a, b);

    public static double SmoothStep(double t) => t * t * (3.0 - 2.0 * t);
    public static float SmoothStep(float t) => t * t * (3f - 2f * t);

    /// <summary>Ease-in-out of t in [0,1] (clamped).</summary>
    public static double Ease(double t) => SmoothStep(Saturate(t));

    /// <summary>Catmull-Rom spline through p1 and p2 at t in [0,1].</summary>
    public static double CatmullRom(double p0, double p1, double p2, double p3, double t)
    {
        double t2 = t * t;
        return 0.5 * (2.0 * p1 + (p2 - p0) * t + (2.0 * p0 - 5.0 * p1 + 4.0 * p2 - p3) * t2 + (3.0 * (p1 - p2) + p3 - p0) * t2 * t);
    }

    public static float CatmullRom(float p0, float p1, float p2, float p3, float t) => (float)CatmullRom((double)p0, p1, p2, p3, t);

    /// <summary>Uniform cubic B-spline segment between p1 and p2 at t in [0,1].</summary>
    public static double BSpline(double p0, double p1, double p2, double p3, double t)
    {
        double u = 1.0 - t, t2 = t * t, t3 = t2 * t;
        return (u * u * u * p0 + (3.0 * t3 - 6.0 * t2 + 4.0) * p1 + (-3.0 * t3 + 3.0 * t2 + 3.0 * t + 1.0) * p2 + t3 * p3) / 6.0;
    }

    public static float BSpline(float p0, float p1, float p2, float p3, float t) => (float)BSpline((double)p0, p1, p2, p3, t);

    /// <summary>Cubic Hermite between p0 and p1 with tangents m0 and m1.</summary>
    public static double Hermite(double p0, double m0, double p1, double m1, double t)
    {
        double t2 = t * t, t3 = t2 * t;
        return (2.0 * t3 - 3.0 * t2 + 1.0) * p0 + (t3 - 2.0 * t2 + t) * m0 + (-2.0 * t3 + 3.0 * t2) * p1 + (t3 - t2) * m1;
    }

    public static float Hermite(float p0, float m0, float p1, float m1, float t) => (float)Hermite((double)p0, m0, p1, m1, t);
    public static double CubicInterpolate(double p0, double p1, double p2, double p3, double t) => CatmullRom(p0, p1, p2, p3, t);
    public static double SplineInterpolate(double p0, double p1, double p2, double p3, double t) => BSpline(p0, p1, p2, p3, t);

    /// <summary>The line through (x0,y0) and (x1,y1) as (slope, y at x=0), so -Y / X is where it meets y=0 (as CreateTorus reads it).</summary>
    public static Point2 Intersect(double x0, double y0, double x1, double y1)
    {
        double slope = (y1 - y0) / (x1 - x0);
        double yAxis = y0 - slope * x0;
        return new Point2(slope, yAxis);
    }

    /// <summary>Scale and offset of the linear map taking x0 to y0 and x1 to y1.</summary>
    public static Point2 LinearCoefficients(double x0, double y0, double x1, double y1)
    {
        double scale = (y1 - y0) / (x1 - x0);
        return new Point2(scale, y0 - scale * x0);
    }

    public static double Difference(double a, double b) => a - b;
    public static int LowestSetBit(long value) => value == 0 ? -1 : BitOperations.TrailingZeroCount(value);
    public static int DecimalLength(long value) => DecimalDigitCount(value) + (value < 0 ? 1 : 0);
}
