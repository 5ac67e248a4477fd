using System;

/// <summary>
/// Base of the readers of plain mesh files (OBJ, LAS): a model reader with a name for the model, a
/// transform applied to the read vertices, the bounds of the last mesh read, and helpers that fill in
/// the vertex attributes a file leaves out (normals, tangents).
/// </summary>
internal abstract class MeshReaderBase : ModelReaderBase
{
    public static readonly LogChannel Log = LogFactory.GetChannel("Tinman.Engine.Models.MeshReader");

    /// <summary>The material of the draw calls for which the file names none.</summary>
    protected static readonly IStyleSheet DefaultMaterial = new Material();

    private readonly string name;

    protected MeshReaderBase(IFlagged source, string name)
        : base(source, ParseOptions.None)
    {
        this.name = name;
    }

    /// <summary>The name of the models this reader builds.</summary>
    public string Name => name;

    /// <summary>The transform applied to the positions (and directions) of every mesh read.</summary>
    public Matrix42 Transform { get; set; } = Matrix42.Identity;

    /// <summary>The bounds of the positions of the last mesh read (after the transform).</summary>
    public Bounds32 Bounds { get; private set; } = Bounds32.Inverted;

    protected void ApplyTransform(Mesh mesh)
    {
        if (!Transform.Equals(Matrix42.Identity))
        {
            MeshUtil.TransformMesh(mesh, Transform, 0, -1);
        }
    }

    protected void UpdateBounds(Mesh mesh)
    {
        Bounds32 bounds = Bounds32.Inverted;
        DoubleVec3 positions = mesh.GetDoubleAttribute(VertexAttribute.Position) as DoubleVec3;
        if (positions != null)
        {
            for (int i = 0; i < mesh.VertexCount; i++)
            {
                bounds = bounds.Expand(positions.GetVector(i));
            }
        }
        Bounds = bounds;
    }

    /// <summary>Reports a problem of the file that does not stop the reading.</summary>
    protected void Warn(ConfigMessageFactory message)
    {
        if (Logger.Warn(Log))
        {
            Logger.Warn(Log, Source.Path + ": " + message.Text);
        }
    }

    /// <summary>
    /// The texture of an image file named relative to the source file, or null (with a warning) when
    /// the name cannot be resolved to a file.
    /// </summary>
    protected IScopeNode LoadTexture(string fileName, bool srgb, PixelFormat format)
    {
        FilePath path = FilePath.TryParse(fileName);
        if (path != null && Source.IsFlagged)
        {
            path = Source.Path.Parent().Combine(path);
            if (path.IsFile())
            {
                return TextureSource.FromResource(path, format, srgb);
            }
        }
        Warn(ConfigMessageFactory.Create("Cannot resolve texture file: " + fileName, ConfigMessageKind.Warning));
        return null;
    }

    /// <summary>
    /// Appends the characters of one text line to line (a byte is a character) and returns the first
    /// character of the next line, or -1 at the end of the stream. Empty lines are skipped.
    /// </summary>
    protected static int ReadLine(BinaryStream stream, CharArrayBuilder line)
    {
        int c;
        while ((c = stream.ReadByte()) >= 0 && c != '\n' && c != '\r')
        {
            line.Append((char)c, 1);
        }
        while (c == '\n' || c == '\r')
        {
            c = stream.ReadByte();
        }
        return c;
    }

    /// <summary>
    /// Gives a mesh without normals the normals of its triangles (three indices each): every vertex
    /// gets the area-weighted sum of the normals of the triangles that use it.
    /// </summary>
    protected static void PrepareMesh(Mesh mesh, int[] indices)
    {
        DoubleVec3 positions = mesh.GetDoubleAttribute(VertexAttribute.Position) as DoubleVec3;
        if (positions == null || mesh.HasAttribute(VertexAttribute.Normal))
        {
            return;
        }
        Vector3[] sums = new Vector3[mesh.VertexCount];
        for (int i = 0; i + 2 < indices.Length; i += 3)
        {
            int a = indices[i], b = indices[i + 1], c = indices[i + 2];
            Vector3 pa = positions.GetVector(a);
            Vector3 normal = (positions.GetVector(b) - pa).Cross(positions.GetVector(c) - pa);
            sums[a] = sums[a] + normal;
            sums[b] = sums[b] + normal;
            sums[c] = sums[c] + normal;
        }
        FloatVec3 normals = (FloatVec3)mesh.AddAttribute(VertexAttribute.Normal);
        for (int i = 0; i < sums.Length; i++)
        {
            normals.SetVec3(i, sums[i].LengthSquared > 0d ? Converter.ToVector32(sums[i].Normalize()) : new Vector32(0f, 0f, 1f));
        }
    }

    /// <summary>Scales the normals of a mesh to unit length; zero normals are left as they are.</summary>
    protected static void PrepareMesh(Mesh mesh)
    {
        FloatVec3 normals = mesh.GetFloatAttribute(VertexAttribute.Normal) as FloatVec3;
        if (normals == null)
        {
            return;
        }
        for (int i = 0; i < mesh.VertexCount; i++)
        {
            Vector3 normal = Converter.ToVector3(normals.GetVec3(i));
            if (normal.LengthSquared > 0d)
            {
                normals.SetVec3(i, Converter.ToVector32(normal.Normalize()));
            }
        }
    }

    /// <summary>
    /// Gives a mesh with normals and texture coordinates but without tangents the tangents of the
    /// indexed triangles of range: along the direction of growing u, orthogonal to the normal.
    /// </summary>
    protected static void PrepareMesh(Mesh mesh, int[] indices, PrimitiveRange range)
    {
        DoubleVec3 positions = mesh.GetDoubleAttribute(VertexAttribute.Position) as DoubleVec3;
        FloatVec3 normals = mesh.GetFloatAttribute(VertexAttribute.Normal) as FloatVec3;
        FloatVec2 texCoords = mesh.GetFloatAttribute(VertexAttribute.TexCoord) as FloatVec2;
        if (positions == null || normals == null || texCoords == null || mesh.HasAttribute(VertexAttribute.Tangent))
        {
            return;
        }
        Vector3[] sums = new Vector3[mesh.VertexCount];
        int end = range.Start + range.Count;
        for (int i = range.Start; i + 2 < end; i += 3)
        {
            int a = indices[i] + range.BaseVertex, b = indices[i + 1] + range.BaseVertex, c = indices[i + 2] + range.BaseVertex;
            Vector3 pa = positions.GetVector(a);
            Vector3 e1 = positions.GetVector(b) - pa;
            Vector3 e2 = positions.GetVector(c) - pa;
            Vector2f ta = texCoords.GetVec2(a), tb = texCoords.GetVec2(b), tc = texCoords.GetVec2(c);
            double du1 = tb.X - ta.X, dv1 = tb.Y - ta.Y, du2 = tc.X - ta.X, dv2 = tc.Y - ta.Y;
            double det = du1 * dv2 - du2 * dv1;
            if (det == 0d)
            {
                continue;
            }
            Vector3 tangent = (e1 * dv2 - e2 * dv1) * (1d / det);
            sums[a] = sums[a] + tangent;
            sums[b] = sums[b] + tangent;
            sums[c] = sums[c] + tangent;
        }
        FloatVec3 tangents = (FloatVec3)mesh.AddAttribute(VertexAttribute.Tangent);
        for (int i = 0; i < sums.Length; i++)
        {
            Vector3 normal = Converter.ToVector3(normals.GetVec3(i));
            Vector3 tangent = sums[i] - normal * normal.Dot(sums[i]);
            if (tangent.LengthSquared > 0d)
            {
                tangents.SetVec3(i, Converter.ToVector32(tangent.Normalize()));
            }
        }
    }
}
