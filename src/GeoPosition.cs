using System;
using System.ComponentModel;

/// <summary>
/// Represents a position in geographical coordinates and an elevation.
/// </summary>
[Tag]
[ApiId("4EEB9421-805E-4C50-AF89-620CC81A5D71")]
[TypeConverter(typeof(GeoPositionConverter))]
internal readonly partial struct GeoPosition : IEquatable<GeoPosition>
{
    public static readonly IDeserializer<GeoPosition> Serializer = new GeoPositionSerializer();

    /// <summary>
    /// An invalid position uses NaN coordinates with Corner.None.
    /// </summary>
    public static readonly GeoPosition Invalid = new(new(MathUtil.NaN, MathUtil.NaN), 0, Corner.None);

    public readonly LatLon Coordinates;
    public readonly double Height;
    public readonly Corner Vertical;


    /// <summary>
    /// Create a <see cref='GeoPosition'/> instance from a vector holding longitude and latitude in radians and a height.
    /// </summary>
    [Factory]
    public static GeoPosition FromLatLonHeight(Vector3 vector) => new(LatLon.FromRadians(vector.Y, vector.X), vector.Z, Corner.None);

    /// <summary>
    /// The vertical reference defaults to Down, but FromLatLonHeight uses None.
    /// </summary>
    public GeoPosition(LatLon coordinates, double height = 0, Corner vertical = Corner.Down)
    {
        this.Coordinates = coordinates;
        this.Height = height;
        this.Vertical = vertical;
    }


    public override string ToString() => Format(OpenFlags.Milliseconds | OpenFlags.TrimZeros);


    /// <summary>
    /// Swaps the direction.
    /// </summary>
    /// <param name="swap">If <see langword='true' /> swaps to <see cref='Corner.Down' />.</param>
    /// <returns></returns>
    public GeoPosition SetVerticalReference(bool swap)
    {
        // Only switches between Up and Down; any other value, such as None, is returned unchanged.
        if (swap)
        {
            if (Vertical == Corner.Up)
                return new(Coordinates, Height, Corner.Down);
        }
        else if (Vertical == Corner.Down)
            return new(Coordinates, Height, Corner.Up);

        return this;
    }

    public GeoPosition Transform(GeocentricTransform transform, Corner corner) => transform.Transform(this, corner);
}

internal sealed class GeoPositionSerializer : SerializerBase<GeoPosition>
{
    /// <summary>
    /// Field order is coordinates, height, then vertical as Int32, and must match Write.
    /// </summary>
    public override GeoPosition Read(BinaryStream2 stream)
    {
        var coordinates = LatLon.Serializer.Read(stream);
        var height = stream.ReadDouble();
        var vertical = (Corner)stream.ReadInt32();

        return new(coordinates, height, vertical);
    }

    public override void Write(BinaryStream2 stream, GeoPosition value)
    {
        LatLon.Serializer.Write(stream, value.Coordinates);
        stream.WriteDouble(value.Height);
        stream.WriteInt32((int)value.Vertical);
    }
}
