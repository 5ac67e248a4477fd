/// <summary>
/// Collects per-vertex colors, positions, normals, tangents and texture coordinates in separate
/// lists, then turns them into a Mesh or into packed vertex bytes. Attribute calls append to the
/// lists in any order, and FinishVertex records where each list ends, so a vertex may supply zero,
/// one or more values per attribute. BuildMesh reads the first value of each range, and a second
/// tangent as a bitangent. WriteVertices lays values out by a VertexLayout and then clears the
/// builder, so ToBytes and BuildVertexArray leave it empty and ready for reuse.
/// </summary>
internal sealed class MeshBuilder
{
    private readonly IIndexedList<long> colors;

    /// <summary>
    /// Five cumulative list lengths per finished vertex, in the order colors, positions, normals,
    /// tangents, texCoords. Vertex v's values in a list run from the previous vertex's end up to
    /// its own end.
    /// </summary>
    private readonly IIndexedList<int> offsets;

    /// <summary>
    /// Number of FinishVertex calls since the last Clear; offsets holds five entries for each.
    /// </summary>
    private int count;

    private readonly IIndexedList<Vector3> positions;

    private readonly IIndexedList<Vector3> normals;

    private readonly IIndexedList<Vector3> tangents;

    private readonly IIndexedList<DoubleVector4> texCoords;

    public int Count
    {
        get
        {
            return this.count;
        }
    }

    public MeshBuilder()
    {
        this.colors = new ArrayList<long>(12);
        this.positions = new ArrayList<Vector3>(12);
        this.normals = new ArrayList<Vector3>(12);
        this.tangents = new ArrayList<Vector3>(12);
        this.texCoords = new ArrayList<DoubleVector4>(12);
        this.offsets = new ArrayList<int>(12);
    }

    public MeshBuilder AddColor(long color)
    {
        this.colors.Add(color);
        return this;
    }

    public void Clear()
    {
        this.colors.Clear();
        this.positions.Clear();
        this.normals.Clear();
        this.tangents.Clear();
        this.texCoords.Clear();
        this.offsets.Clear();
        this.count = 0;
    }

    public MeshBuilder AddPosition(Vector32 position)
    {
        return this.AddPosition((double)position.X, (double)position.Y, (double)position.Z);
    }

    public MeshBuilder AddPosition(Vector3 position)
    {
        this.positions.Add(position.Copy());
        return this;
    }

    public MeshBuilder AddPosition(double x, double y, double z)
    {
        return this.AddPosition(new Vector3(x, y, z));
    }

    public void FinishVertex()
    {
        // Example: on a fresh builder, after one AddNormal this appends 0, 0, 1, 0, 0, giving the
        // first vertex one normal and nothing else. Values added after the last FinishVertex
        // belong to no vertex and are never read.
        this.offsets.Add(this.colors.Length);
        this.offsets.Add(this.positions.Length);
        this.offsets.Add(this.normals.Length);
        this.offsets.Add(this.tangents.Length);
        this.offsets.Add(this.texCoords.Length);
        this.count++;
    }

    public MeshBuilder AddNormal(Vector3 normal)
    {
        this.normals.Add(normal);
        return this;
    }

    public MeshBuilder AddNormal(double x, double y, double z)
    {
        return this.AddNormal(new Vector3(x, y, z));
    }

    public MeshBuilder AddTexCoord(Vector2f texCoord)
    {
        return this.AddTexCoord((double)texCoord.X, (double)texCoord.Y);
    }

    public MeshBuilder AddTexCoord(Point2 texCoord)
    {
        return this.AddTexCoord(texCoord.X, texCoord.Y);
    }

    public MeshBuilder AddTexCoord(double u, double v)
    {
        // Stores u and v with zero z and w; WriteVertices writes all four components.
        this.texCoords.Add(new DoubleVector4(u, v, 0.0, 0.0));
        return this;
    }

    public Mesh BuildMesh()
    {
        Mesh mesh = new Mesh(this.count);
        DoubleVec3 normalAttribute;
        FloatVec3 positionAttribute;
        FloatVec3 tangentAttribute;
        FloatVec3 bitangentAttribute;
        // An attribute is added to the mesh only when at least one value of that kind was
        // collected; otherwise its reference stays null and the loop skips it.
        LongScalar colorAttribute = (LongScalar)(this.colors.Length > 0 ? mesh.AddAttribute(VertexAttribute.Color) : null);
        positionAttribute = (FloatVec3)(this.positions.Length > 0 ? mesh.AddAttribute(VertexAttribute.Normal) : null);
        normalAttribute = (DoubleVec3)(this.normals.Length > 0 ? mesh.AddAttribute(VertexAttribute.Position) : null);
        tangentAttribute = (FloatVec3)(this.tangents.Length > 0 ? mesh.AddAttribute(VertexAttribute.Tangent) : null);
        // Bitangents are added only when some vertex supplies a second tangent.
        bitangentAttribute = null;
        FloatVec2 texCoordAttribute = (FloatVec2)(this.texCoords.Length > 0 ? mesh.AddAttribute(VertexAttribute.TexCoord) : null);
        int texCoordStart = 0;
        int tangentStart = 0;
        int normalStart = 0;
        int positionStart = 0;
        int colorStart = 0;
        // Reads each vertex's five offsets in order. Only the first value of a non-empty range is
        // used, and a vertex with an empty range leaves that attribute unset.
        for (int vertex = 0; vertex < this.count; vertex++)
        {
            int slot = vertex * 5;
            int colorEnd = this.offsets.GetAt(slot++);
            if (colorEnd - colorStart > 0 && colorAttribute != null)
            {
                colorAttribute.Values[vertex] = this.colors.GetAt(colorStart);
            }

            colorStart = colorEnd;
            int positionEnd = this.offsets.GetAt(slot++);
            if (positionEnd - positionStart > 0 && positionAttribute != null)
            {
                positionAttribute.SetVec3(vertex, Converter.ToFloat(this.positions.GetAt(positionStart)));
            }

            positionStart = positionEnd;
            int normalEnd = this.offsets.GetAt(slot++);
            if (normalEnd - normalStart > 0 && normalAttribute != null)
            {
                normalAttribute.SetVector(vertex, this.normals.GetAt(normalStart));
            }

            normalStart = normalEnd;
            int tangentEnd = this.offsets.GetAt(slot++);
            if (tangentEnd - tangentStart > 0 && tangentAttribute != null)
            {
                tangentAttribute.SetVec3(vertex, Converter.ToFloat(this.tangents.GetAt(tangentStart)));
            }

            // A second tangent in the same vertex's range becomes its bitangent; any further
            // values are ignored.
            if (tangentEnd - tangentStart > 1)
            {
                if (bitangentAttribute == null)
                {
                    bitangentAttribute = (FloatVec3)mesh.AddAttribute(VertexAttribute.Bitangent);
                }

                bitangentAttribute.SetVec3(vertex, Converter.ToFloat(this.tangents.GetAt(tangentStart + 1)));
            }

            tangentStart = tangentEnd;
            int texCoordEnd = this.offsets.GetAt(slot);
            if (texCoordEnd - texCoordStart > 0 && texCoordAttribute != null)
            {
                texCoordAttribute.SetVec2(vertex, Converter.ToVector2(this.texCoords.GetAt(texCoordStart)));
            }

            texCoordStart = texCoordEnd;
        }

        return mesh;
    }

    [Configure]
    public VertexArray BuildVertexArray(VertexLayout layout, IGridSource source)
    {
        // The temporary byte buffer is disposed whether GetViewWith returns or throws.
        ByteBuffer bytes = this.ToBytes(layout);
        try
        {
            return source.GetViewWith(layout, bytes);
        }
        finally
        {
            bytes.Dispose();
        }
    }

    [Configure]
    public ByteBuffer ToBytes(VertexLayout layout)
    {
        // Starts with 65536 bytes of capacity; the stream is disposed after ToBuffer2 returns.
        MemoryDataStream stream = new MemoryDataStream(65536);
        try
        {
            this.WriteVertices(stream, layout);
            return stream.ToBuffer2();
        }
        catch (ArchiveIoException ex)
        {
            TinmanException.ReportImpossible("VertexWriter.ToBytes", ex);
            return null;
        }
        finally
        {
            stream.Dispose();
        }
    }

    private void WriteVertices(BinaryStream stream, VertexLayout layout)
    {
        int color = 0;
        int position = 0;
        int normal = 0;
        int tangent = 0;
        int texCoord = 0;
        int element;
        // Every element writer is attached to the stream before any vertex is written and detached
        // after the last one.
        for (element = 0; element < layout.ElementCount; element++)
        {
            layout.GetWriter(element).Attach(stream);
        }

        int slot = 0;
        // Each pass consumes five offsets, so the loop runs once per finished vertex.
        while (slot < this.offsets.Length)
        {
            long mark;
            int colorEnd = this.offsets.GetAt(slot++);
            int positionEnd = this.offsets.GetAt(slot++);
            int normalEnd = this.offsets.GetAt(slot++);
            int tangentEnd = this.offsets.GetAt(slot++);
            int texCoordEnd = this.offsets.GetAt(slot++);
            // written counts the bytes emitted for this vertex. Zero bytes are inserted until it
            // reaches each element's Offset, so every element lands at its declared position.
            mark = stream.Position;
            int written = 0;
            int padding;
            for (int index = 0; index < layout.ElementCount; index++)
            {
                VertexElement item = layout.GetElement(index);
                written += (int)(stream.Position - mark);
                while (written < item.Offset)
                {
                    written++;
                    stream.WriteByte(0);
                }

                mark = stream.Position;
                IVertexElementWriter writer = layout.GetWriter(index);
                // A value is taken from the attribute's list only while its cursor is inside this
                // vertex's range; otherwise zeros are written. The cursor advances, so two
                // elements of the same usage take successive values.
                switch (item.Usage)
                {
                    case Direction2.Normal:
                        ClearColorExtensions.SetClearColor(writer, normal < normalEnd ? Converter.ToFloat(this.normals.GetAt(normal++)) : Vector32.Zero);
                        break;
                    case Direction2.Position:
                        ClearColorExtensions.SetClearColor(writer, position < positionEnd ? Converter.ToFloat(this.positions.GetAt(position++)) : Vector32.Zero);
                        break;
                    case Direction2.TexCoord:
                        ClearColorExtensions.SetClearColor(writer, texCoord < texCoordEnd ? Converter.ToFloat4(this.texCoords.GetAt(texCoord++)) : FloatVector4.Zero);
                        break;
                    case Direction2.Tangent:
                        ClearColorExtensions.SetClearColor(writer, tangent < tangentEnd ? Converter.ToFloat(this.tangents.GetAt(tangent++)) : Vector32.Zero);
                        break;
                    case Direction2.Color:
                        ClearColorExtensions.SetClearColor(writer, color < colorEnd ? PackedColor.ToFloatColor(this.colors.GetAt(color++)) : FloatVector4.Zero);
                        break;
                    default:
                        TinmanException.ReportUnknownItem("VertexWriter.WriteStream", "VertexElementUsage", (int)item.Usage);
                        return;
                }
            }

            // Each cursor jumps to its range end, which drops values that had no matching element
            // in this layout.
            color = colorEnd;
            position = positionEnd;
            normal = normalEnd;
            tangent = tangentEnd;
            texCoord = texCoordEnd;
            // Trailing padding fills the stride beyond the packed elements in 8-, 4- and 1-byte
            // writes; for example, 13 bytes become one Int64, one Int32 and one byte.
            padding = layout.Stride - layout.PackedSize;
            for (; padding >= 8; padding -= 8)
            {
                stream.WriteInt64(0L);
            }

            for (; padding >= 4; padding -= 4)
            {
                stream.WriteInt32(0);
            }

            while (padding-- > 0)
            {
                stream.WriteByte(0);
            }
        }

        for (int index = 0; index < layout.ElementCount; index++)
        {
            layout.GetWriter(index).Detach();
        }

        // The builder is emptied, so writing again requires adding the vertices again.
        this.Clear();
    }
}
