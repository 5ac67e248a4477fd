/// <summary>
/// Holds one parsed feature: its property object and a list of geometry parts, each tagged with a
/// kind bit. ShapeType folds the OR of all part kinds into one category. CoordinateFlags ORs the Z
/// and W presence flags of the parts.
/// </summary>
internal sealed class FeatureRecord
{
    // Fields

    public readonly IDeque<GeometryPart> parts;

    /// <summary>
    /// Property object of the feature; JsonShapeReader also uses it as the feature's alignment.
    /// </summary>
    public readonly ArrayReader properties;

    // Constructors

    internal FeatureRecord(ArrayReader properties)
    {
        this.parts = new Deque<GeometryPart>(12);
        this.properties = properties;
    }

    // Properties

    public Alignment ShapeType
    {
        get
        {
            // With the JSON reader's kinds (1 line, 2 point, 4 outer ring, 8 hole), a polygon with
            // holes gives 4|8 = 12 and is still Polygons.
            switch (this.PartFlags)
            {
                case 1:
                    return Alignment.Lines;

                case 2:
                    return Alignment.Points;

                case 4:
                case 12:
                    return Alignment.Polygons;

                // Only holes (8) or no parts (0) give None. Any other mix, such as lines plus
                // points (1|2 = 3), is Mixed.
                case 0:
                case 8:
                    return Alignment.None;

                default:
                    return Alignment.Mixed;
            }
        }
    }

    public int PartFlags
    {
        get
        {
            int flags = 0;

            for (int i = 0; i < this.parts.Length; i++)
            {
                flags |= this.parts.GetAt(i).Kind;
            }

            return flags;
        }
    }

    public StyleFlags2 CoordinateFlags
    {
        get
        {
            StyleFlags2 flags = StyleFlags2.None;

            // Stops early once both Z and W are set, because no further part can add a flag.
            for (int i = 0; i < this.parts.Length && flags != (StyleFlags2.Z | StyleFlags2.W); i++)
            {
                flags |= this.parts.GetAt(i).PointFlags;
            }

            return flags;
        }
    }
}
