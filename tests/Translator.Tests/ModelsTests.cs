using System.Linq;
using System.IO;
using Xunit;

public class ModelsTests
{
    private static IModelNode ReadObj(string file) => new ObjReader(DataSource.FromPath(FilePath.Parse(file))).GetRoot();

    private static int CountIndices(IModelNode node)
    {
        int count = 0;
        for (int i = 0; i < node.Flags; i++)
            count += node.GetPart(i).Geometry.GetIndices().Length;
        for (int i = 0; i < node.Index; i++)
            count += CountIndices(node.GetChild(i));
        return count;
    }

    [Fact]
    public void Obj_ReadQuadAsTwoTriangles_WriteAndReadBack()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            string source = Path.Combine(dir.FullName, "quad.obj"), copy = Path.Combine(dir.FullName, "copy.obj");
            File.WriteAllText(source, "# quad\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvn 0 0 1\nf 1//1 2//1 3//1 4//1\n");
            IModelNode model = ReadObj(source);
            Assert.Equal(6, CountIndices(model));

            Drawing writer = new ObjModelWriter(FilePath.Parse(copy), model);
            writer.Execute(null);
            string text = File.ReadAllText(copy);
            Assert.Contains("v ", text);
            Assert.Contains("f ", text);
            Assert.Equal(6, CountIndices(ReadObj(copy)));
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void Gltf_ReadsAnIndexedTriangleFromADataUri()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            var bytes = new System.Collections.Generic.List<byte>();
            foreach (float f in new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 })
                bytes.AddRange(System.BitConverter.GetBytes(f));
            foreach (ushort i in new ushort[] { 0, 1, 2, 0 })
                bytes.AddRange(System.BitConverter.GetBytes(i));
            string uri = "data:application/octet-stream;base64," + System.Convert.ToBase64String(bytes.ToArray());
            string file = Path.Combine(dir.FullName, "tri.gltf");
            File.WriteAllText(file, "{\"asset\":{\"version\":\"2.0\"},\"scene\":0,\"scenes\":[{\"nodes\":[0]}]," +
                "\"nodes\":[{\"mesh\":0,\"translation\":[5,0,0]}],\"meshes\":[{\"primitives\":[{\"attributes\":{\"POSITION\":0},\"indices\":1}]}]," +
                "\"buffers\":[{\"byteLength\":44,\"uri\":\"" + uri + "\"}]," +
                "\"bufferViews\":[{\"buffer\":0,\"byteOffset\":0,\"byteLength\":36},{\"buffer\":0,\"byteOffset\":36,\"byteLength\":6}]," +
                "\"accessors\":[{\"bufferView\":0,\"componentType\":5126,\"count\":3,\"type\":\"VEC3\",\"min\":[0,0,0],\"max\":[1,1,0]}," +
                "{\"bufferView\":1,\"componentType\":5123,\"count\":3,\"type\":\"SCALAR\"}]}");
            IModelNode model = new GltfModelReader(DataSource.FromPath(FilePath.Parse(file))).GetRoot();
            Assert.Equal(3, CountIndices(model));
            Assert.Equal(1, model.Index);
            Assert.Equal(5.0, model.GetChildTransform(0).TransformPoint(0, 0, 0).X, 9);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void Icosphere_PutsEveryVertexOnTheSphere()
    {
        Vector3 center = new Vector3(1, 2, 3);
        ITypeRef sphere = GeometryBase.CreateIcosphere(center, 2.0, 1);
        Mesh mesh = sphere.GetVertexData();
        DoubleVec3 positions = (DoubleVec3)mesh.GetAttribute(VertexAttribute.Position);
        Assert.Equal(42, mesh.VertexCount);
        for (int i = 0; i < mesh.VertexCount; i++)
            Assert.Equal(2.0, (positions.GetVector(i) - center).Length, 6);
        // 80 triangles, then the 30 icosahedron edges split in two as lines.
        Assert.Equal(80 * 3 + 60 * 2, sphere.GetIndices().Length);
    }

    [Fact]
    public void WeightedColorSet_WeightsTheCentroidAndFindsTheMainAxis()
    {
        WeightedColorSet set = new WeightedColorSet();
        set.AddSample(new Vector3(0, 0, 0), 3);
        set.AddSample(new Vector3(4, 0, 0), 1);
        set.AddSample(new Vector3(2, 0, 0), 0);
        set.AddSample(new Vector3(2, 0.5, 0));
        Assert.Equal(1.2, set.GetCentroid().X, 9);
        Assert.Equal(1.0, System.Math.Abs(set.GetAxis(0).X), 2);
        Bounds3 sphere = set.GetBoundingSphere();
        Assert.Equal(2.0, sphere.Center.X, 6);
        Assert.True(sphere.Radius >= 2.0);
        set.Reset();
        Assert.True(set.GetCentroid().IsUndefined);
    }

    [Fact]
    public void GeometryBuilder_SplitsAQuadAlongItsDiagonal()
    {
        GeometryBuilder builder = GeometryBase.NewBuilder();
        // The first commit's builders pass positions through AddNormal (the names are swapped throughout).
        builder.Layouts.AddNormal(0, 0, 0).FinishVertex();
        builder.Layouts.AddNormal(1, 0, 0).FinishVertex();
        builder.Layouts.AddNormal(1, 1, 0).FinishVertex();
        builder.Layouts.AddNormal(0, 1, 0).FinishVertex();
        builder.AddQuad(0, 1, 2, 3);
        ITypeRef geometry = builder.CreateGeometry(0);
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, geometry.GetIndices());
        Assert.Equal(4, geometry.GetVertexData().VertexCount);
    }

    [Fact]
    public void AdjacencyBuilder_FindsTheEdgeBetweenLitAndUnlitFaces()
    {
        AdjacencyBuilder builder = new AdjacencyBuilder();
        Vector3 p0 = new Vector3(0, 0, 0), p1 = new Vector3(1, 0, 0), p2 = new Vector3(0, 1, 0), p3 = new Vector3(0, 0, 1);
        builder.AddTriangle(p0, p1, p2);
        builder.AddTriangle(p1, p0, p3);
        // The same triangle from another start vertex, and a collapsed one, are skipped.
        builder.AddTriangle(p1, p2, p0);
        builder.AddTriangle(p0, p0, p1);
        Assert.Equal(5, builder.EdgeKeys.Count);
        builder.Accumulate(new DoubleVector4(0, -1, 1, 0));
        Assert.Equal(new Size2(0, 1), builder.EdgeKeys.GetAt(Assert.Single(builder.VertexIds)));
    }

    [Fact]
    public void Glb_ReadsAJsonChunkWithItsBinaryChunk_AndRejectsOtherVersions()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            var bin = new System.Collections.Generic.List<byte>();
            foreach (float f in new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 })
                bin.AddRange(System.BitConverter.GetBytes(f));
            foreach (ushort i in new ushort[] { 0, 1, 2, 0 })
                bin.AddRange(System.BitConverter.GetBytes(i));
            byte[] json = System.Text.Encoding.UTF8.GetBytes("{\"asset\":{\"version\":\"2.0\"},\"scene\":0,\"scenes\":[{\"nodes\":[0]}]," +
                "\"nodes\":[{\"mesh\":0}],\"meshes\":[{\"primitives\":[{\"attributes\":{\"POSITION\":0},\"indices\":1}]}]," +
                "\"buffers\":[{\"byteLength\":44}]," +
                "\"bufferViews\":[{\"buffer\":0,\"byteOffset\":0,\"byteLength\":36},{\"buffer\":0,\"byteOffset\":36,\"byteLength\":6}]," +
                "\"accessors\":[{\"bufferView\":0,\"componentType\":5126,\"count\":3,\"type\":\"VEC3\",\"min\":[0,0,0],\"max\":[1,1,0]}," +
                "{\"bufferView\":1,\"componentType\":5123,\"count\":3,\"type\":\"SCALAR\"}]}    ");
            byte[] Glb(int version)
            {
                var all = new System.Collections.Generic.List<byte>();
                void Int(int v) => all.AddRange(System.BitConverter.GetBytes(v));
                Int(0x46546C67); Int(version); Int(12 + 8 + json.Length + 8 + bin.Count);
                Int(json.Length); Int(0x4E4F534A); all.AddRange(json);
                Int(bin.Count); Int(0x004E4942); all.AddRange(bin);
                return all.ToArray();
            }
            string file = Path.Combine(dir.FullName, "tri.glb"), old = Path.Combine(dir.FullName, "old.glb");
            File.WriteAllBytes(file, Glb(2));
            File.WriteAllBytes(old, Glb(1));
            Assert.Equal(3, CountIndices(new GlbReader(DataSource.FromPath(FilePath.Parse(file))).GetRoot()));
            Assert.Throws<ArchiveIoException>(() => new GlbReader(DataSource.FromPath(FilePath.Parse(old))).GetRoot());
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void TransformedGeometry_MovesACopyAndCombinesFurtherTransforms()
    {
        ITypeRef sphere = GeometryBase.CreateIcosphere(Vector3.Zero, 1.0, 0);
        ITypeRef moved = sphere.WithTransform(Matrix42.FromTranslation(new Vector3(10, 0, 0)));
        ITypeRef twice = moved.WithTransform(Matrix42.FromTranslation(new Vector3(0, 5, 0)));
        DoubleVec3 positions = (DoubleVec3)twice.GetVertexData().GetAttribute(VertexAttribute.Position);
        Assert.Equal(1.0, (positions.GetVector(0) - new Vector3(10, 5, 0)).Length, 6);
        Assert.Equal(sphere.GetIndices(), twice.GetIndices());
        // The source mesh is left as it was.
        Assert.Equal(1.0, ((DoubleVec3)sphere.GetVertexData().GetAttribute(VertexAttribute.Position)).GetVector(0).Length, 6);
    }

    [Fact]
    public void SceneDumper_WritesEachGeometryOnceThenByReference()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            string source = Path.Combine(dir.FullName, "tri.obj");
            File.WriteAllText(source, "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
            IModelNode model = ReadObj(source);
            MemoryDataStream stream = new MemoryDataStream(4096);
            Base85Encoding text = stream.WriteByteOrderMark(TextEncoding.Utf8);
            SceneDumper dumper = new SceneDumper(text);
            dumper.WriteModel(model);
            long first = stream.Length;
            dumper.WriteModel(model);
            Assert.True(first > 3 && stream.Length - first < first);
            ITypeRef geometry = Assert.Single(dumper.GetGeometries());
            Assert.NotNull(dumper.GetGeometryId(geometry));
            Assert.Null(dumper.GetGeometryId(null));
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void Int8Writer_QuantizesNormalizedComponentsAndPadsW()
    {
        ByteBuffer bytes = ByteBuffer.Allocate(8);
        Int8Writer unsigned = new Int8Writer(false, 3, true, false), signed = new Int8Writer(true, 4, true, false);
        unsigned.SetPoint(bytes);
        unsigned.SetColor(1f, 0.25f, -1f, 0f);
        signed.SetPoint(bytes);
        signed.SetColor(-1f, 2f, 0f, 0.5f);
        // Three components get w = 1; values are clamped to the type's range first.
        Assert.Equal(new sbyte[] { -1, 64, 0, -1, -127, 127, 0, 64 }, new[] { 0, 1, 2, 3, 4, 5, 6, 7 }.Select(bytes.GetByteAt));
    }

    [Fact]
    public void ModelCollider_SweepsAPointToTheModelSurface()
    {
        ITypeRef sphere = GeometryBase.CreateIcosphere(Vector3.Zero, 1.0, 2);
        ArrayList<IMemberSymbol> members = new ArrayList<IMemberSymbol>(1);
        members.Add(new DrawCall(sphere, PrimitiveRange.IndexedTriangles(0, 320 * 3)));
        ModelCollider collider = new ModelCollider(new MeshSource(), members, true);
        double distance = collider.SweepDistance(new Vector3(5, 0, 0));
        Assert.InRange(distance, 4.0, 4.1);
        // The search stops at the limits it is given.
        Assert.Equal(2.0, collider.SweepDistance(new Vector3(5, 0, 0), 2.0));
        Assert.Equal(4.5, collider.SweepDistance(new Vector3(5, 0, 0), double.MaxValue, 4.5));
    }

    [Fact]
    public void ModelCollider_SweepsPointsToTrianglesUnderTheDefaultLimit()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            string points = Path.Combine(dir.FullName, "p.obj"), wall = Path.Combine(dir.FullName, "w.obj");
            File.WriteAllText(points, "v 0 0 0\nv 0.5 0.5 0.5\nv 0 0.5 0\nf 1 2 3\n");
            File.WriteAllText(wall, "v 10 0 0\nv 10 1 0\nv 10 1 1\nv 10 0 1\nf 1 2 3 4\n");
            ArrayList<IMemberSymbol> cloud = new ArrayList<IMemberSymbol>(1), faces = new ArrayList<IMemberSymbol>(1);
            cloud.Add(new DrawCall(ReadObj(points).GetPart(0).Geometry, PrimitiveRange.Points(0, 2)));
            faces.Add(ReadObj(wall).GetPart(0));
            // The default limit is double.MaxValue; the hit is clamped below it, not below -infinity.
            ModelCollider collider = new ModelCollider(new MeshSource(), cloud, true);
            Assert.Equal(9.5, collider.SweepCollider(new ModelCollider(new MeshSource(), faces, true), Affine3d.Identity), 6);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void SceneDataFormats_CdbGmlAndTdbAreNotYetAvailable_AutomaticFindsNoFormat()
    {
        foreach (SceneDataFormat format in new[] { SceneDataFormat.Cdb, SceneDataFormat.Gml, SceneDataFormat.Tdb })
            Assert.Throws<ArchiveIoException>(() => format.Read(null));
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            string file = Path.Combine(dir.FullName, "scene.xyz");
            File.WriteAllText(file, "?");
            Assert.Throws<ArchiveIoException>(() => SceneDataFormat.Automatic.Read(DataSource.FromPath(FilePath.Parse(file))));
        }
        finally
        {
            dir.Delete(true);
        }
    }

    private sealed class RangeRecorder : IRangeSink
    {
        public readonly System.Collections.Generic.List<string> Calls = new System.Collections.Generic.List<string>();
        public void MarkVerticesDirty(int start, int count) => Calls.Add("V" + start + "+" + count);
        public void MarkIndicesDirty(int start, int count) => Calls.Add("I" + start + "+" + count);
    }

    [Fact]
    public void DynamicGeometry_ClipsDirtyRangesAndSkipsEmptyOnes()
    {
        IMutableTypeRef geometry = GeometryBase.CreatePoints(4, NameFlags.None, 6);
        RangeRecorder recorder = new RangeRecorder();
        geometry.AddListener(recorder);
        DynamicGeometry dynamic = (DynamicGeometry)geometry;
        // The vertex range goes to MarkIndicesDirty and the index range to MarkVerticesDirty, as the first commit wires them.
        dynamic.ApplyDirtyRanges(new Point(2, 10), new Point(-3, 1));
        dynamic.ApplyDirtyRanges(new Point(5, 8), new Point(6, 9));
        Assert.Equal(new[] { "I2+2", "V0+1" }, recorder.Calls);
    }

    private sealed class ErrorProgress : IProgress
    {
        public ErrorInfo Error;
        public void AddTotal(long size) { }
        public void AddDone(long size) { }
        public void ReportError(ErrorInfo error) => Error = error;
    }

    [Fact]
    public void Cmh_ExportAModelAndReadItBack_RejectsOtherData()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            string source = Path.Combine(dir.FullName, "tri.obj"), cmh = Path.Combine(dir.FullName, "tri.cmh"), bad = Path.Combine(dir.FullName, "bad.cmh");
            File.WriteAllText(source, "v 0 0 0\nv 1 0 0\nv 0 1 0\nvn 0 0 1\nvt 0 0\nf 1/1/1 2/1/1 3/1/1\n");
            File.WriteAllBytes(bad, new byte[16]);
            ErrorProgress progress = new ErrorProgress();
            new ModelExporter(new ObjReader(DataSource.FromPath(FilePath.Parse(source))), FilePath.Parse(cmh)).Execute(progress);
            Assert.Null(progress.Error);
            IModelNode model = new CmhModelReader(DataSource.FromPath(FilePath.Parse(cmh))).GetRoot();
            Assert.Equal(1, model.Flags);
            ITypeRef geometry = model.GetPart(0).Geometry;
            Assert.Equal(new[] { 0, 1, 2 }, geometry.GetIndices());
            Mesh data = geometry.GetVertexData();
            Assert.Equal(new double[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }, data.GetDoubles(VertexAttribute.Position));
            Assert.Equal(new float[] { 0, 0, 1 }, data.GetFloats(VertexAttribute.Normal)[6..9]);
            Assert.Throws<ArchiveIoException>(() => new CmhModelReader(DataSource.FromPath(FilePath.Parse(bad))).GetRoot());
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void ImageCache_OpensEachImageOnceFromItsSlice()
    {
        ConfigHashMap<int, ImageBytes> images = new ConfigHashMap<int, ImageBytes>(12);
        images.Put(7, new ImageBytes(null, 0L, new sbyte[] { 1, 2, 3, 4 }).Slice(2L));
        ImageCache cache = new ImageCache(images);
        BinaryStream image = cache.GetImage(7);
        Assert.Equal(3, image.ReadByte());
        Assert.Same(image, cache.GetImage(7));
        Assert.Null(cache.GetImage(8));
        cache.Dispose();
    }

    [Fact]
    public void VertexElement2_ReadsNormalizedBytesAndSkipsThePaddingBetweenElements()
    {
        ConfigHashMap<int, ImageBytes> images = new ConfigHashMap<int, ImageBytes>(12);
        images.Put(7, new ImageBytes(null, 0L, new sbyte[] { 9, 51, 102, 0, 0, 17 }));
        ImageCache cache = new ImageCache(images);
        // Slot 7 from byte 1, stride 3, two elements of two unsigned bytes: one byte of padding between them.
        float[] values = new float[4];
        Assert.Equal(4, new VertexElement2(7, 1, 3, 2, 2, 1).ReadInto(cache, values, 0));
        Assert.Equal(new[] { 0.2f, 0.4f, 0f, 17 / 255f }, values);
        // Scalar bytes, stride 3: two bytes of padding between them.
        int[] scalars = new int[2];
        Assert.Equal(2, new VertexElement2(7, 1, 3, 2, 1, 1).ReadInto(cache, scalars, 0));
        Assert.Equal(new[] { 51, 0 }, scalars);
        cache.Dispose();
    }

    [Fact]
    public void VertexFormat_InterleavesPositionAndNormal_AndWritesIndexedVerticesAtTheirSlots()
    {
        Mesh mesh = MeshUtil.CreateMesh(NameFlags.Normal, 2);
        new double[] { 1, 2, 3, 4, 5, 6 }.CopyTo(mesh.GetDoubles(VertexAttribute.Position), 0);
        new float[] { 0, 0, 1, 0, 1, 0 }.CopyTo(mesh.GetFloats(VertexAttribute.Normal), 0);
        IVertexWriter format = MeshUtil.BuildVertexFormat(NameFlags.Normal);
        ByteBuffer bytes = ByteBuffer.Allocate(48);
        format.Visit(mesh);
        format.Begin(bytes);
        format.WriteVertices(0, 1, new[] { 1 });
        format.End();
        float F(int offset) => System.BitConverter.ToSingle(Enumerable.Range(offset, 4).Select(k => (byte)bytes.GetByteAt(k)).ToArray(), 0);
        // Vertex 1 lands at stride 24: position 4,5,6 then normal 0,1,0; vertex 0's slot stays empty.
        Assert.Equal(new[] { 0f, 0f, 4f, 5f, 6f, 0f, 1f, 0f }, new[] { 0, 20, 24, 28, 32, 36, 40, 44 }.Select(F));
    }

    [Fact]
    public void ColliderPart_RayCastsAndSweepsAPointToItsInnerCollider()
    {
        ITypeRef sphere = GeometryBase.CreateIcosphere(Vector3.Zero, 1.0, 2);
        ArrayList<IMemberSymbol> members = new ArrayList<IMemberSymbol>(1);
        members.Add(new DrawCall(sphere, PrimitiveRange.IndexedTriangles(0, 320 * 3)));
        ColliderPartBase part = new ColliderPartBase(new ModelNode(), new ModelCollider(new MeshSource(), members, true));
        Assert.True(part.RayCast(new Box(new Vector3(5, 0, 0), new Vector3(-1, 0, 0)), out Vector3 hit, out Vector3 normal));
        Assert.InRange(hit.X, 0.9, 1.0);
        Assert.True(normal.X > 0.9);
        Assert.False(part.RayCast(new Box(new Vector3(5, 0, 0), new Vector3(1, 0, 0)), out hit, out normal));
        Assert.InRange(part.SweepDistance(new Vector3(3, 0, 0)), 1.9, 2.0);
        // Two unit spheres 5 apart: their surfaces are 3 apart (the facing triangles are parallel).
        ColliderPartBase other = new ColliderPartBase(new ModelNode(), new ModelCollider(new MeshSource(), members, true));
        Assert.Equal(3.0, part.SweepCollider(other, new Affine3d(new Vector3(5, 0, 0))), 6);
    }

    [Fact]
    public void Gltf_MalformedJsonIsAnInvalidGltfFile()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            string file = Path.Combine(dir.FullName, "bad.gltf");
            File.WriteAllText(file, "{\"asset\": [");
            var error = Assert.ThrowsAny<System.Exception>(() => new GltfModelReader(DataSource.FromPath(FilePath.Parse(file))).GetRoot());
            Assert.IsType<ArchiveIoException>(error);
            Assert.Contains("malformed JSON data", error.Message);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void Obj_RelativeFaceIndicesCountBackFromTheVerticesReadSoFar()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            string source = Path.Combine(dir.FullName, "rel.obj");
            File.WriteAllText(source, "s 1\nv 0 0 0\nv 1 0 0\nv 0 1 0\nf -3 -2 -1\nv 5 0 0\nv 6 0 0\nv 5 1 0\nf -3 -2 -1\n");
            Mesh data = ReadObj(source).GetPart(0).Geometry.GetVertexData();
            Assert.Equal(new double[] { 0, 0, 0, 1, 0, 0, 0, 1, 0, 5, 0, 0, 6, 0, 0, 5, 1, 0 }, data.GetDoubles(VertexAttribute.Position));
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void Obj_WriterKeepsTextureVAsRead()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            string source = Path.Combine(dir.FullName, "tri.obj"), copy = Path.Combine(dir.FullName, "copy.obj");
            File.WriteAllText(source, "v 0 0 0\nv 1 0 0\nv 0 1 0\nvt 0.1 0.2\nf 1/1 2/1 3/1\n");
            new ObjModelWriter(FilePath.Parse(copy), ReadObj(source)).Execute(null);
            string[] vt = File.ReadAllLines(copy).First(line => line.StartsWith("vt ")).Split(' ');
            Assert.Equal(0.2, double.Parse(vt[2], System.Globalization.CultureInfo.InvariantCulture), 6);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void ModelCollider_BoundsHoldOnlyTheModelAwayFromTheOrigin()
    {
        ITypeRef sphere = GeometryBase.CreateIcosphere(new Vector3(5, 6, 7), 1.0, 2);
        ArrayList<IMemberSymbol> members = new ArrayList<IMemberSymbol>(1);
        members.Add(new DrawCall(sphere, PrimitiveRange.IndexedTriangles(0, 320 * 3)));
        Bounds32 bounds = new ModelCollider(new MeshSource(), members, true).Transform;
        // A unit sphere around (5, 6, 7): the box spans about 4..6, 5..7 and 6..8, not down to the origin.
        Assert.InRange(bounds.MinX, 4.0, 4.2);
        Assert.InRange(bounds.MaxX, 5.8, 6.0);
        Assert.InRange(bounds.MinY, 5.0, 5.2);
        Assert.InRange(bounds.MinZ, 6.0, 6.2);
    }

    private static (IStyleSheet Obj, IStyleSheet Cmh) ExportMaterial(string mtl)
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            string source = Path.Combine(dir.FullName, "tri.obj"), cmh = Path.Combine(dir.FullName, "tri.cmh");
            File.WriteAllText(Path.Combine(dir.FullName, "tri.mtl"), "newmtl m\n" + mtl);
            File.WriteAllText(source, "mtllib tri.mtl\nv 0 0 0\nv 2 0 0\nv 0 3 0\nusemtl m\nf 1 2 3\n");
            new ModelExporter(new ObjReader(DataSource.FromPath(FilePath.Parse(source))), FilePath.Parse(cmh)).Execute(new ErrorProgress());
            return (ReadObj(source).GetPart(0).Material, new CmhModelReader(DataSource.FromPath(FilePath.Parse(cmh))).GetRoot().GetPart(0).Material);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void Cmh_AnExportedMaterialKeepsItsBaseColour()
    {
        Color color = ExportMaterial("Kd 0.2 0.4 0.6\n").Cmh.BaseColor.Value;
        Assert.Equal(0.2, color.Red, 4);
        Assert.Equal(0.4, color.Green, 4);
        Assert.Equal(0.6, color.Blue, 4);
    }

    [Fact]
    public void Cmh_AnExportedMaterialKeepsEachParameterInItsSlot()
    {
        (IStyleSheet obj, IStyleSheet cmh) = ExportMaterial("Ks 0.5 0 0\nsharpness 300\n");
        Assert.Equal(0.5, cmh.Reflectivity.Value.Red, 4);
        Assert.Equal(0f, cmh.Emissive.Value.Red);
        Assert.Equal(0.3f, cmh.Glossiness.Value);
        Assert.Equal((obj.Roughness.Value, obj.Metalness.Value), (cmh.Roughness.Value, cmh.Metalness.Value));
    }

    [Fact]
    public void Cmh_AnExportedPartKeepsItsViewFlags()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            string source = Path.Combine(dir.FullName, "tri.obj"), cmh = Path.Combine(dir.FullName, "tri.cmh");
            File.WriteAllText(source, "v 0 0 0\nv 2 0 0\nv 0 3 0\nf 1 2 3\n");
            new ModelExporter(new ObjReader(DataSource.FromPath(FilePath.Parse(source))), FilePath.Parse(cmh)).Execute(new ErrorProgress());
            // Files before version 5 store the shadow bit inverted; the reader flips back the same bit.
            Assert.Equal(ViewFlags.Visible, new CmhModelReader(DataSource.FromPath(FilePath.Parse(cmh))).GetRoot().GetPart(0).Visibility);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void Cmh_ANodeWithoutPartsReadsBackWithoutParts()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            byte[] bytes = new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }.SelectMany(System.BitConverter.GetBytes).ToArray();
            string gltf = Path.Combine(dir.FullName, "tri.gltf"), cmh = Path.Combine(dir.FullName, "tri.cmh");
            File.WriteAllText(gltf, "{\"asset\":{\"version\":\"2.0\"},\"nodes\":[{\"mesh\":0}],\"meshes\":[{\"primitives\":[{\"attributes\":{\"POSITION\":0}}]}]," +
                "\"buffers\":[{\"byteLength\":36,\"uri\":\"data:application/octet-stream;base64," + System.Convert.ToBase64String(bytes) + "\"}]," +
                "\"bufferViews\":[{\"buffer\":0,\"byteLength\":36}],\"accessors\":[{\"bufferView\":0,\"componentType\":5126,\"count\":3,\"type\":\"VEC3\"}]}");
            new ModelExporter(new GltfModelReader(DataSource.FromPath(FilePath.Parse(gltf))), FilePath.Parse(cmh)).Execute(new ErrorProgress());
            // The glTF root only groups the mesh node, so it has no part of its own.
            IModelNode model = new CmhModelReader(DataSource.FromPath(FilePath.Parse(cmh))).GetRoot();
            Assert.Equal((0, 1, 1), (model.Flags, model.Index, model.GetChild(0).Flags));
        }
        finally
        {
            dir.Delete(true);
        }
    }
}
