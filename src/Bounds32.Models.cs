internal readonly partial struct Bounds32
{
    /// <summary>The binary form: six doubles, the min corner then the max corner.</summary>
    public static IDeserializer<Bounds32> Format => Serializer;

    /// <summary>All zeros, like Empty.</summary>
    public static readonly Bounds32 Zero = default(Bounds32);

    public double CenterX => 0.5 * (MinX + MaxX);
    public double CenterY => 0.5 * (MinY + MaxY);
    public double CenterZ => 0.5 * (MinZ + MaxZ);

    public double SizeX => MaxX - MinX;
    public double SizeY => MaxY - MinY;
    public double SizeZ => MaxZ - MinZ;

    /// <summary>True when a Max lies below its Min (as in Inverted), so the box holds no point.</summary>
    public bool IsEmpty => MaxX < MinX || MaxY < MinY || MaxZ < MinZ;
}
