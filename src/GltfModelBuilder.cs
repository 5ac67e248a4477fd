using System;

/// <summary>
/// Builds a model from a parsed glTF 2.0 document: the nodes of the default scene with their
/// transforms, and the triangle, line and point primitives of their meshes (positions, normals,
/// first texture coordinates and colours). Buffers come from the GLB binary chunk, from base64 data
/// URIs or from files beside the source. Materials are not read.
/// </summary>
internal sealed class GltfModelBuilder
{
    private const string Context = "ModelFormat_Gltf_Reader.DoReadModel";

    private readonly IFlagged source;
    private readonly ArrayReader root;
    private readonly BinaryStream stream;
    private readonly ShapeIndexEntry binaryChunk;
    private byte[][] buffers;
    private IMemberSymbol[][] meshes;

    internal GltfModelBuilder(IFlagged source, ArrayReader root, BinaryStream stream, ShapeIndexEntry binaryChunk)
    {
        this.source = source;
        this.root = root;
        this.stream = stream;
        this.binaryChunk = binaryChunk;
    }

    /// <summary>Reads the whole model; the stream is only used during this call.</summary>
    public IModelNode Build()
    {
        ArrayReader nodes = root.Get("nodes");
        buffers = new byte[root.Get("buffers").Count][];
        meshes = new IMemberSymbol[root.Get("meshes").Count][];
        ModelNode model = new ModelNode(source.Path.WithoutSuffix('.').Name, ScanFlags.Group);
        ArrayReader scenes = root.Get("scenes");
        if (scenes.Count > 0)
        {
            ArrayReader scene = scenes.Get(root.Get("scene").ToInt32(0));
            for (int i = 0; i < scene.Get("nodes").Count; i++)
            {
                AddNode(model, nodes, scene.Get("nodes").Get(i).ToInt32(-1), 0);
            }
            return model;
        }
        // Without scenes every node that is no other node's child is a root.
        bool[] isChild = new bool[nodes.Count];
        for (int i = 0; i < nodes.Count; i++)
        {
            ArrayReader children = nodes.Get(i).Get("children");
            for (int j = 0; j < children.Count; j++)
            {
                int child = children.Get(j).ToInt32(-1);
                if (child >= 0 && child < isChild.Length)
                {
                    isChild[child] = true;
                }
            }
        }
        for (int i = 0; i < nodes.Count; i++)
        {
            if (!isChild[i])
            {
                AddNode(model, nodes, i, 0);
            }
        }
        return model;
    }

    private void AddNode(ModelNode parent, ArrayReader nodes, int index, int depth)
    {
        if (index < 0 || index >= nodes.Count || depth > 256)
        {
            throw Error("invalid node reference");
        }
        ArrayReader node = nodes.Get(index);
        ModelNode result = new ModelNode(node.Get("name").AsString(null), ScanFlags.None);
        int mesh = node.Get("mesh").ToInt32(-1);
        if (mesh >= 0)
        {
            foreach (IMemberSymbol part in GetMesh(mesh))
            {
                result.Add(part);
            }
        }
        ArrayReader children = node.Get("children");
        for (int i = 0; i < children.Count; i++)
        {
            AddNode(result, nodes, children.Get(i).ToInt32(-1), depth + 1);
        }
        parent.Add(result, GetTransform(node));
    }

    /// <summary>The node's matrix, or its translation, rotation (a quaternion) and scale.</summary>
    private static Affine3d GetTransform(ArrayReader node)
    {
        ArrayReader matrix = node.Get("matrix");
        if (matrix.Count == 16)
        {
            // glTF matrices are column-major.
            return Affine3d.Decompose(new Matrix42(
                matrix.Get(0).OptDouble(0d), matrix.Get(4).OptDouble(0d), matrix.Get(8).OptDouble(0d), matrix.Get(12).OptDouble(0d),
                matrix.Get(1).OptDouble(0d), matrix.Get(5).OptDouble(0d), matrix.Get(9).OptDouble(0d), matrix.Get(13).OptDouble(0d),
                matrix.Get(2).OptDouble(0d), matrix.Get(6).OptDouble(0d), matrix.Get(10).OptDouble(0d), matrix.Get(14).OptDouble(0d),
                matrix.Get(3).OptDouble(0d), matrix.Get(7).OptDouble(0d), matrix.Get(11).OptDouble(0d), matrix.Get(15).OptDouble(1d)));
        }
        ArrayReader translation = node.Get("translation"), rotation = node.Get("rotation"), scale = node.Get("scale");
        double x = rotation.Get(0).OptDouble(0d), y = rotation.Get(1).OptDouble(0d), z = rotation.Get(2).OptDouble(0d), w = rotation.Get(3).OptDouble(1d);
        double sx = scale.Get(0).OptDouble(1d), sy = scale.Get(1).OptDouble(1d), sz = scale.Get(2).OptDouble(1d);
        return Affine3d.Decompose(new Matrix42(
            (1d - 2d * (y * y + z * z)) * sx, 2d * (x * y - z * w) * sy, 2d * (x * z + y * w) * sz, translation.Get(0).OptDouble(0d),
            2d * (x * y + z * w) * sx, (1d - 2d * (x * x + z * z)) * sy, 2d * (y * z - x * w) * sz, translation.Get(1).OptDouble(0d),
            2d * (x * z - y * w) * sx, 2d * (y * z + x * w) * sy, (1d - 2d * (x * x + y * y)) * sz, translation.Get(2).OptDouble(0d),
            0d, 0d, 0d, 1d));
    }

    /// <summary>The drawn parts of a mesh, built once and shared by every node that uses it.</summary>
    private IMemberSymbol[] GetMesh(int index)
    {
        if (index >= meshes.Length)
        {
            throw Error("invalid mesh reference");
        }
        if (meshes[index] != null)
        {
            return meshes[index];
        }
        ArrayReader primitives = root.Get("meshes").Get(index).Get("primitives");
        IMemberSymbol[] parts = new IMemberSymbol[primitives.Count];
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = ReadPrimitive(primitives.Get(i));
        }
        return meshes[index] = parts;
    }

    private IMemberSymbol ReadPrimitive(ArrayReader primitive)
    {
        ArrayReader attributes = primitive.Get("attributes");
        int position = attributes.Get("POSITION").ToInt32(-1);
        if (position < 0)
        {
            throw Error("primitive without positions");
        }
        double[] positions = ReadAccessor(position, 3);
        int count = positions.Length / 3;
        Mesh mesh = new Mesh(count);
        DoubleVec3 target = (DoubleVec3)mesh.AddAttribute(VertexAttribute.Position);
        Array.Copy(positions, target.Data, positions.Length);
        int normal = attributes.Get("NORMAL").ToInt32(-1);
        if (normal >= 0)
        {
            CopyFloats(ReadAccessor(normal, 3), ((FloatVec3)mesh.AddAttribute(VertexAttribute.Normal)).Data, count * 3);
        }
        int texCoord = attributes.Get("TEXCOORD_0").ToInt32(-1);
        if (texCoord >= 0)
        {
            CopyFloats(ReadAccessor(texCoord, 2), ((FloatVec2)mesh.AddAttribute(VertexAttribute.TexCoord)).Data, count * 2);
        }
        int color = attributes.Get("COLOR_0").ToInt32(-1);
        if (color >= 0)
        {
            int components = root.Get("accessors").Get(color).Get("type").AsString("VEC4") == "VEC3" ? 3 : 4;
            double[] values = ReadAccessor(color, components);
            long[] colors = ((LongScalar)mesh.AddAttribute(VertexAttribute.Color)).Data;
            for (int i = 0; i < count && (i + 1) * components <= values.Length; i++)
            {
                int k = i * components;
                colors[i] = PackedColor.FromFloats((float)values[k], (float)values[k + 1], (float)values[k + 2], components == 4 ? (float)values[k + 3] : 1f);
            }
        }
        int[] indices = null;
        int indexAccessor = primitive.Get("indices").ToInt32(-1);
        if (indexAccessor >= 0)
        {
            double[] values = ReadAccessor(indexAccessor, 1);
            indices = new int[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] < 0d || values[i] >= count)
                {
                    throw Error("vertex index out of range");
                }
                indices[i] = (int)values[i];
            }
        }
        LayoutMode topology;
        switch (primitive.Get("mode").ToInt32(4))
        {
            case 0: topology = LayoutMode.PointList; break;
            case 1: topology = LayoutMode.LineList; break;
            case 3: topology = LayoutMode.LineStrip; break;
            case 4: topology = LayoutMode.TriangleList; break;
            case 5: topology = LayoutMode.TriangleStrip; break;
            default: throw Error("unsupported primitive mode");
        }
        ITypeRef geometry = GeometryBase.CreateFromData(mesh, indices);
        PrimitiveRange range = new PrimitiveRange(topology, 0, indices != null ? indices.Length : count, indices != null);
        return new DrawCall(geometry, range, null, ViewFlags.Visible, 0);
    }

    private static void CopyFloats(double[] values, float[] target, int count)
    {
        for (int i = 0; i < count && i < values.Length; i++)
        {
            target[i] = (float)values[i];
        }
    }

    /// <summary>The values of an accessor, components per element; normalized integers are scaled to [0, 1] or [-1, 1].</summary>
    private double[] ReadAccessor(int index, int components)
    {
        ArrayReader accessor = root.Get("accessors").Get(index);
        if (accessor.IsNull)
        {
            throw Error("invalid accessor reference");
        }
        int count = accessor.Get("count").ToInt32(0);
        int componentType = accessor.Get("componentType").ToInt32(0);
        bool normalized = accessor.Get("normalized").AsBoolean(false);
        int size = ComponentSize(componentType);
        double[] result = new double[count * components];
        ArrayReader view = root.Get("bufferViews").Get(accessor.Get("bufferView").ToInt32(-1));
        if (view.IsNull)
        {
            // An accessor without a buffer view holds zeros.
            return result;
        }
        byte[] data = GetBuffer(view.Get("buffer").ToInt32(-1));
        int stride = view.Get("byteStride").ToInt32(size * components);
        long start = (long)view.Get("byteOffset").ToInt32(0) + accessor.Get("byteOffset").ToInt32(0);
        if (count > 0 && start + (long)stride * (count - 1) + size * components > data.Length)
        {
            throw Error("accessor out of buffer range");
        }
        for (int i = 0; i < count; i++)
        {
            for (int c = 0; c < components; c++)
            {
                result[i * components + c] = ReadComponent(data, (int)(start + (long)stride * i + size * c), componentType, normalized);
            }
        }
        return result;
    }

    private int ComponentSize(int componentType)
    {
        switch (componentType)
        {
            case 5120:
            case 5121:
                return 1;
            case 5122:
            case 5123:
                return 2;
            case 5125:
            case 5126:
                return 4;
            default:
                throw Error("unsupported component type");
        }
    }

    private static double ReadComponent(byte[] data, int offset, int componentType, bool normalized)
    {
        switch (componentType)
        {
            case 5120: return normalized ? Math.Max((sbyte)data[offset] / 127d, -1d) : (sbyte)data[offset];
            case 5121: return normalized ? data[offset] / 255d : data[offset];
            case 5122: return normalized ? Math.Max(BitConverter.ToInt16(data, offset) / 32767d, -1d) : BitConverter.ToInt16(data, offset);
            case 5123: return normalized ? BitConverter.ToUInt16(data, offset) / 65535d : BitConverter.ToUInt16(data, offset);
            case 5125: return BitConverter.ToUInt32(data, offset);
            default: return BitConverter.ToSingle(data, offset);
        }
    }

    /// <summary>The bytes of a buffer: the binary chunk, a base64 data URI or a file beside the source.</summary>
    private byte[] GetBuffer(int index)
    {
        if (index < 0 || index >= buffers.Length)
        {
            throw Error("invalid buffer reference");
        }
        if (buffers[index] != null)
        {
            return buffers[index];
        }
        string uri = root.Get("buffers").Get(index).Get("uri").AsString(null);
        byte[] data;
        if (uri == null)
        {
            if (stream == null || binaryChunk.IsEmpty)
            {
                throw Error("missing binary chunk");
            }
            stream.Position = binaryChunk.Start;
            data = ReadBytes(stream, (int)binaryChunk.Length);
        }
        else if (uri.StartsWith("data:", StringComparison.Ordinal))
        {
            int comma = uri.IndexOf(',');
            if (comma < 0 || uri.LastIndexOf(";base64", comma, StringComparison.Ordinal) < 0)
            {
                throw Error("unsupported data URI");
            }
            try
            {
                data = Convert.FromBase64String(uri.Substring(comma + 1));
            }
            catch (FormatException)
            {
                throw Error("malformed data URI");
            }
        }
        else
        {
            BinaryStream file = source.Path.GetParent().Resolve(Uri.UnescapeDataString(uri)).OpenStream(FileFlags.Sequential);
            try
            {
                data = ReadBytes(file, (int)file.Length);
            }
            finally
            {
                file.Dispose();
            }
        }
        return buffers[index] = data;
    }

    private static byte[] ReadBytes(BinaryStream input, int length)
    {
        sbyte[] values = new sbyte[length];
        input.ReadSByteArray(values, 0, length);
        byte[] data = new byte[length];
        Buffer.BlockCopy(values, 0, data, 0, length);
        return data;
    }

    private ArchiveIoException Error(string details)
    {
        return GltfFormat.CreateReadError(Context, source, stream != null, details);
    }
}
