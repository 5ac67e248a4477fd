/// <summary>The layout names of the feature's fields, as read from the shape.</summary>
internal sealed partial class ShapeFeature
{
    int ILayoutInfo.Width => RecordNumber;

    int ILayoutInfo.Height => PartCount;

    CoordinateSystem ILayoutInfo.Anchor => SpatialReference;

    ArrayReader ILayoutInfo.Alignment => Attributes;

    int ILayoutInfo.Depth => StartIndex;

    int ILayoutInfo.Layer => EndIndex;

    Alignment ILayoutInfo.Mode => GeometryType;

    StyleFlags2 ILayoutInfo.Style => Dimensions;

    int ILayoutInfo.Rank => ShapeIndex;
}
