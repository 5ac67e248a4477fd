/// <summary>
/// A geometry section of a CMH file, read from the file on each request. The vertex block holds, in
/// order: positions (3 floats), the rest of double positions (3 floats), normals, tangents and
/// bitangents (3 floats each), colours (an int, 8-bit ARGB), and two texture coordinate sets (2 floats
/// each), each present when its format flag is set. The index block holds ints.
/// </summary>
internal sealed class SectionImpl : GeometryBase
{
    private readonly FilePath path;
    private readonly int vertexCount;
    private readonly NameFlags format;
    private readonly long vertexOffset;
    private readonly int indexCount;
    private readonly long indexOffset;

    internal SectionImpl(FilePath path, int vertexCount, NameFlags format, long vertexOffset, int indexCount, long indexOffset)
    {
        this.path = path;
        this.vertexCount = vertexCount;
        this.format = format;
        this.vertexOffset = vertexOffset;
        this.indexCount = indexCount;
        this.indexOffset = indexOffset;
    }

    public override int ComponentCount => indexCount;

    public override int ComponentSize => vertexCount;

    public override NameFlags VertexFormat => format;

    public override bool Equals(IComparableKey other)
    {
        SectionImpl that = other as SectionImpl;
        return that != null && that.vertexOffset == vertexOffset && that.path.Equals(path);
    }

    public override int GetHashCode() => path.GetHashCode() ^ vertexOffset.GetHashCode();

    /// <summary>The indices, or null when the section has none.</summary>
    public override int[] GetIndices()
    {
        if (indexOffset < 0L || indexCount <= 0)
        {
            return null;
        }
        BinaryStream stream = path.OpenStream(FileFlags.Sequential);
        try
        {
            stream.Position = indexOffset;
            int[] indices = new int[indexCount];
            stream.ReadInt32Array(indices, 0, indexCount);
            return indices;
        }
        finally
        {
            stream.Dispose();
        }
    }

    public override Mesh GetVertexData()
    {
        int n = vertexCount;
        Mesh mesh = MeshUtil.CreateMesh(format, n);
        BinaryStream stream = path.OpenStream(FileFlags.Sequential);
        try
        {
            stream.Position = vertexOffset;
            float[] values = new float[n * 3];
            stream.ReadSingles(values, 0, n * 3);
            double[] positions = mesh.GetDoubles(VertexAttribute.Position);
            for (int i = 0; i < values.Length; i++)
            {
                positions[i] = values[i];
            }
            if ((format & NameFlags.DoublePrecision) != 0)
            {
                stream.ReadSingles(values, 0, n * 3);
                for (int i = 0; i < values.Length; i++)
                {
                    positions[i] += values[i];
                }
            }
            ReadFloats(stream, mesh, NameFlags.Normal, VertexAttribute.Normal, n * 3);
            ReadFloats(stream, mesh, NameFlags.Tangent, VertexAttribute.Tangent, n * 3);
            ReadFloats(stream, mesh, NameFlags.Bitangents, VertexAttribute.Bitangent, n * 3);
            if ((format & NameFlags.Color) != 0)
            {
                int[] argb = new int[n];
                stream.ReadInt32Array(argb, 0, n);
                long[] colors = mesh.GetColors(VertexAttribute.Color);
                for (int i = 0; i < n; i++)
                {
                    int c = argb[i];
                    colors[i] = PackedColor.FromChannels((c >> 16 & 0xFF) * 257, (c >> 8 & 0xFF) * 257, (c & 0xFF) * 257, (c >> 24 & 0xFF) * 257);
                }
            }
            ReadFloats(stream, mesh, NameFlags.TexCoords, VertexAttribute.TexCoord, n * 2);
            ReadFloats(stream, mesh, NameFlags.TexCoords2, VertexAttribute.TexCoords2, n * 2);
            return mesh;
        }
        finally
        {
            stream.Dispose();
        }
    }

    private void ReadFloats(BinaryStream stream, Mesh mesh, NameFlags formatFlag, VertexAttribute attribute, int count)
    {
        if ((format & formatFlag) != 0)
        {
            stream.ReadSingles(mesh.GetFloats(attribute), 0, count);
        }
    }
}
