using System;

/// <summary>Helpers for the vertex data of model geometry.</summary>
internal static class MeshUtil
{
    /// <summary>A mesh of vertexCount vertices with a position attribute plus one attribute per flag of the format.</summary>
    public static Mesh CreateMesh(NameFlags format, int vertexCount)
    {
        Mesh mesh = new Mesh(vertexCount);
        mesh.AddAttribute(VertexAttribute.Position);
        if ((format & NameFlags.Normal) != 0)
        {
            mesh.AddAttribute(VertexAttribute.Normal);
        }
        if ((format & NameFlags.Tangent) != 0)
        {
            mesh.AddAttribute(VertexAttribute.Tangent);
        }
        if ((format & NameFlags.Bitangents) != 0)
        {
            mesh.AddAttribute(VertexAttribute.Bitangent);
        }
        if ((format & NameFlags.Color) != 0)
        {
            mesh.AddAttribute(VertexAttribute.Color);
        }
        if ((format & NameFlags.TexCoords) != 0)
        {
            mesh.AddAttribute(VertexAttribute.TexCoord);
        }
        if ((format & NameFlags.TexCoords2) != 0)
        {
            mesh.AddAttribute(VertexAttribute.TexCoords2);
        }
        return mesh;
    }

    /// <summary>
    /// The vertex writer of a format: the position (with DoublePrecision, then the float remainders of
    /// the position), then normal, tangent, bitangent, colour and the two texture coordinates present.
    /// </summary>
    public static IVertexWriter BuildVertexFormat(NameFlags format)
    {
        VertexLayoutBuilder builder = new VertexLayoutBuilder();
        builder.Add(new MeshAttributeWriter(VertexAttribute.Position, Direction2.Position, ColorIndex.Float));
        if ((format & NameFlags.DoublePrecision) != 0)
        {
            builder.Add(new MeshAttributeWriter(VertexAttribute.Position, Direction2.Position, ColorIndex.Float, true));
        }
        if ((format & NameFlags.Normal) != 0)
        {
            builder.Add(new MeshAttributeWriter(VertexAttribute.Normal, Direction2.Normal, ColorIndex.Float));
        }
        if ((format & NameFlags.Tangent) != 0)
        {
            builder.Add(new MeshAttributeWriter(VertexAttribute.Tangent, Direction2.Tangent, ColorIndex.Float));
        }
        if ((format & NameFlags.Bitangents) != 0)
        {
            builder.Add(new MeshAttributeWriter(VertexAttribute.Bitangent, Direction2.Tangent, ColorIndex.Float));
        }
        if ((format & NameFlags.Color) != 0)
        {
            builder.Add(new MeshAttributeWriter(VertexAttribute.Color, Direction2.Color, ColorIndex.Byte));
        }
        if ((format & NameFlags.TexCoords) != 0)
        {
            builder.Add(new MeshAttributeWriter(VertexAttribute.TexCoord, Direction2.TexCoord, ColorIndex.Float));
        }
        if ((format & NameFlags.TexCoords2) != 0)
        {
            builder.Add(new MeshAttributeWriter(VertexAttribute.TexCoords2, Direction2.TexCoord, ColorIndex.Float));
        }
        return builder.Build();
    }

    /// <summary>The format flags of the attributes a mesh holds; clockwise winding adds Inverted.</summary>
    public static NameFlags GetVertexFlags(Mesh mesh, bool counterClockwise)
    {
        NameFlags flags = counterClockwise ? NameFlags.None : NameFlags.Inverted;
        if (mesh.HasAttribute(VertexAttribute.Normal))
        {
            flags |= NameFlags.Normal;
        }
        if (mesh.HasAttribute(VertexAttribute.Tangent))
        {
            flags |= NameFlags.Tangent;
        }
        if (mesh.HasAttribute(VertexAttribute.Bitangent))
        {
            flags |= NameFlags.Bitangents;
        }
        if (mesh.HasAttribute(VertexAttribute.Color))
        {
            flags |= NameFlags.Color;
        }
        if (mesh.HasAttribute(VertexAttribute.TexCoord))
        {
            flags |= NameFlags.TexCoords;
        }
        if (mesh.HasAttribute(VertexAttribute.TexCoords2))
        {
            flags |= NameFlags.TexCoords2;
        }
        return flags;
    }

    /// <summary>
    /// Transforms the positions of count vertices from start (count -1: to the end) by the matrix, and
    /// their normals, tangents and bitangents by its inverse transpose.
    /// </summary>
    public static void TransformMesh(Mesh mesh, Matrix42 transform, int start, int count)
    {
        int end = count < 0 ? mesh.VertexCount : Math.Min(mesh.VertexCount, start + count);
        DoubleVec3 positions = (DoubleVec3)mesh.GetDoubleAttribute(VertexAttribute.Position);
        if (positions != null)
        {
            for (int i = start; i < end; i++)
            {
                positions.SetVector(i, transform.Transform(positions.GetVector(i), 1d));
            }
        }
        Matrix42 normalTransform = transform.Inverted.Transposed;
        TransformDirections(mesh.GetFloatAttribute(VertexAttribute.Normal) as FloatVec3, normalTransform, start, end);
        TransformDirections(mesh.GetFloatAttribute(VertexAttribute.Tangent) as FloatVec3, transform, start, end);
        TransformDirections(mesh.GetFloatAttribute(VertexAttribute.Bitangent) as FloatVec3, transform, start, end);
    }

    private static void TransformDirections(FloatVec3 directions, Matrix42 transform, int start, int end)
    {
        if (directions == null)
        {
            return;
        }
        for (int i = start; i < end; i++)
        {
            Vector3 direction = transform.Transform(Converter.ToVector3(directions.GetVec3(i)), 0d);
            directions.SetVec3(i, Converter.ToVector32(direction).Normalize());
        }
    }

    /// <summary>
    /// The distance from a point to a shape placed by transform (shape space into the point's), when
    /// below maxDistance; otherwise maxDistance. The result is not below minDistance.
    /// </summary>
    public static double SphereSweepHit(Vector3 point, double maxDistance, double minDistance, IMeasureCalculator shape, Affine3d transform)
    {
        double localMin = transform.UnscaleLength(minDistance);
        double localMax = maxDistance == double.MaxValue ? double.MaxValue : transform.UnscaleLength(maxDistance);
        double hit = shape.SweepDistance(transform.InverseTransformPoint(point), localMax, localMin);
        return hit >= localMax ? maxDistance : MathUtil.Max(minDistance, transform.ScaleLength(hit));
    }
}
