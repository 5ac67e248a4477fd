internal partial struct Edge
{
    // ParserContext keeps the sizes of a grammar's index tables in an Edge: token types, rules
    // and grammars, used to pack node ids.
    public int TokenCount => X;
    public int RuleCount => Y;
    public int GrammarCount => Z;

    // A widget anchor keeps its left and width in X and Y, and its content width in Z.
    public int Length => Z;
}

internal partial struct Edge
{
    public Edge Add(int x, int y, int z) => new Edge(X + x, Y + y, Z + z);
}

internal partial struct Edge
{
    /// <summary>The point as a vector with each coordinate multiplied by scale.</summary>
    public Vector3 ToVector(double scale) => new Vector3(X * scale, Y * scale, Z * scale);
}

internal partial struct Edge
{
    /// <summary>The binary form: three ints.</summary>
    public static readonly IDeserializer<Edge> Format = new EdgeSerializer();
}

internal sealed class EdgeSerializer : SerializerBase<Edge>
{
    public override Edge ReadValue(BinaryStream2 stream)
    {
        int x = stream.ReadInt32(), y = stream.ReadInt32();
        return new Edge(x, y, stream.ReadInt32());
    }

    public override void WriteValue(BinaryStream2 stream, Edge value)
    {
        stream.WriteInt32(value.X);
        stream.WriteInt32(value.Y);
        stream.WriteInt32(value.Z);
    }
}

internal partial struct Edge
{
    public Edge Offset(int x, int y, int z) => Add(x, y, z);
}
