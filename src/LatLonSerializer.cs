/// <summary>
/// Stores a LatLon as two doubles, longitude first and then latitude; Read mirrors that order, so
/// changing only one side would swap the coordinates.
/// </summary>
internal sealed class LatLonSerializer : SerializerBase<LatLon>
{
    public override LatLon Read(BinaryStream2 stream)
    {
        double longitude = stream.ReadDouble();

        return new(stream.ReadDouble(), longitude);
    }

    public override void Write(BinaryStream2 stream, LatLon value)
    {
        stream.WriteDouble(value.Longitude);
        stream.WriteDouble(value.Latitude);
    }
}
