using System;

/// <summary>
/// Conversions between the vector types (double and single precision, integer grids) and the
/// binders that read and write two-, three- and four-number vectors as config values.
/// </summary>
internal static class Converter
{
    public static readonly LogChannel Log = LogFactory.GetChannel("Tinman.Core.Math.Converter");

    private static readonly DoubleVector2Descriptor vec2 = new DoubleVector2Descriptor();
    private static readonly DoubleVector3Descriptor vec3 = new DoubleVector3Descriptor();
    private static readonly DoubleVector4Descriptor vec4 = new DoubleVector4Descriptor();

    /// <summary>The binders of two-number vectors (the Vec2 config type).</summary>
    public static IBinder<global::Point2> Point2 => vec2;
    public static IBinder<global::Point2> Point2Format => vec2;
    public static IBinder<global::Point2> Point2Configurator => vec2;
    public static IBinder<global::Point2> Point2Type => vec2;
    public static IBinder<global::Point2> Pair => vec2;
    public static IBinder<global::Point2> Instance => vec2;

    /// <summary>The binders of three-number vectors (the Vec3 config type).</summary>
    public static IBinder<Vector3> Descriptor => vec3;
    public static IBinder<Vector3> Vector => vec3;
    public static IBinder<Vector3> VectorDescriptor => vec3;
    public static IBinder<Vector3> Vector3Configurator => vec3;
    public static IBinder<Vector3> Triple => vec3;

    /// <summary>The binders of four-number vectors (the Vec4 config type).</summary>
    public static IBinder<DoubleVector4> ArrayDescriptor => vec4;
    public static IBinder<DoubleVector4> Vector4Configurator => vec4;
    public static IBinder<DoubleVector4> Vector4Type => vec4;

    public static Vector3 ToVector3(global::Point2 p) => new Vector3(p.X, p.Y, 0.0);

    public static Vector3 ToVector3(global::Point2 p, double z) => new Vector3(p.X, p.Y, z);

    /// <summary>The X, Y and Z of <paramref name="v"/>; W is dropped.</summary>
    public static Vector3 ToVector3(DoubleVector4 v) => new Vector3(v.X, v.Y, v.Z);

    /// <summary>A grid step in single precision, such as a face axis scaled to a cell size.</summary>
    public static Vector32 ToVector3(Edge e) => new Vector32(e.X, e.Y, e.Z);

    public static Vector3 ToVector3(Vector32 v) => new Vector3(v.X, v.Y, v.Z);

    public static Vector3 ToVector(Edge e) => new Vector3(e.X, e.Y, e.Z);

    public static IntVector4 ToVector(Edge e, int w) => new IntVector4(e.X, e.Y, e.Z, w);

    public static Vector2f ToVector(Size2 s) => new Vector2f(s.X, s.Y);

    public static Vector3 ToWorldNormal(Vector32 normal) => new Vector3(normal.X, normal.Y, normal.Z);

    public static global::Point2 ToPoint2(DoubleVector4 v) => new global::Point2(v.X, v.Y);

    public static global::Point2 ToPoint2(Vector3 v) => new global::Point2(v.X, v.Y);

    public static global::Point2 ToDouble(Vector2f v) => new global::Point2(v.X, v.Y);

    public static DoubleVector4 ToVector4(Vector3 v, double w) => new DoubleVector4(v.X, v.Y, v.Z, w);

    public static Vector32 ToVector32(Vector3 v) => new Vector32((float)v.X, (float)v.Y, (float)v.Z);

    public static Vector32 ToVector32(Vector2f v, float z) => new Vector32(v.X, v.Y, z);

    public static Vector32 ToFloat(Vector3 v) => ToVector32(v);

    public static Vector32 ToSingle(Vector3 v) => ToVector32(v);

    public static FloatVector4 ToFloat(IntVector4 v) => new FloatVector4(v.X, v.Y, v.Z, v.W);

    public static FloatVector4 ToFloatVector(IntVector4 v) => ToFloat(v);

    public static FloatVector4 ToFloat4(DoubleVector4 v) => new FloatVector4((float)v.X, (float)v.Y, (float)v.Z, (float)v.W);

    /// <summary>The X and Y of <paramref name="v"/> in single precision, such as a texture coordinate.</summary>
    public static Vector2f ToVector2(DoubleVector4 v) => new Vector2f((float)v.X, (float)v.Y);

    public static Vector2f ToVector2f(Vector32 v) => new Vector2f(v.X, v.Y);

    /// <summary>The components truncated to integers.</summary>
    public static IntVector4 ToIntVector4(DoubleVector4 v) => new IntVector4((int)v.X, (int)v.Y, (int)v.Z, (int)v.W);

    public static Size2 ToSize2(Vector2f v) => new Size2((int)v.X, (int)v.Y);

    /// <summary>A point with whole coordinates as a grid position.</summary>
    public static Size2 ToSize2(global::Point2 p) => new Size2((int)p.X, (int)p.Y);

    /// <summary>The grid cell that holds <paramref name="v"/> (each component rounded down).</summary>
    public static Edge ToEdge(Vector3 v) => new Edge((int)Math.Floor(v.X), (int)Math.Floor(v.Y), (int)Math.Floor(v.Z));

    /// <summary>The unit vector in the direction of <paramref name="v"/>.</summary>
    public static Vector3 Normalize(Vector3 v) => v.Normalized();

    /// <summary>The vertex indices of an edge, read from a pair of numbers.</summary>
    public static Size2 Convert(global::Point2 p) => new Size2((int)p.X, (int)p.Y);

    public static global::Point2 Convert(Size2 s) => new global::Point2(s.X, s.Y);

    public static Vector3 Convert(Edge e) => new Vector3(e.X, e.Y, e.Z);

    /// <summary>The vertex indices of a triangle, read from three numbers.</summary>
    public static Edge ToTriangle(Vector3 v) => new Edge((int)v.X, (int)v.Y, (int)v.Z);

    /// <summary>
    /// Splits <paramref name="v"/> into a single-precision high part (returned) and the rest
    /// (<paramref name="low"/>), so that high + low keeps the double precision on the GPU.
    /// </summary>
    public static Vector32 Split(Vector3 v, out Vector32 low)
    {
        Vector32 high = ToVector32(v);
        low = new Vector32((float)(v.X - high.X), (float)(v.Y - high.Y), (float)(v.Z - high.Z));
        return high;
    }

    public static Vector32 Convert(Vector3 v, out Vector32 low) => Split(v, out low);

    /// <summary>A displacement mode (two integers) and two offsets packed as one shader vector.</summary>
    public static FloatVector4 Convert(Size2 mode, double first, double second) => new FloatVector4(mode.X, mode.Y, (float)first, (float)second);
}
