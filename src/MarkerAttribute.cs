/*
 * Two empty attribute classes, each tagged with Marker itself, carrying no data.
 */
using System;

[Marker]
internal sealed class MarkerAttribute : Attribute
{
    public MarkerAttribute()
    {
    }
}

[Marker]
internal sealed class SecondMarkerAttribute : Attribute
{
    public SecondMarkerAttribute()
    {
    }
}
