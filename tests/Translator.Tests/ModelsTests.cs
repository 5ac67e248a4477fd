using System.IO;
using Xunit;

public class ModelsTests
{
    private static IElementNode2 ReadObj(string file) => new ObjReader(DataSource.FromPath(FilePath.Parse(file))).GetRoot();

    private static int CountIndices(IElementNode2 node)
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
            IElementNode2 model = ReadObj(source);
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
            IElementNode2 model = new GltfModelReader(DataSource.FromPath(FilePath.Parse(file))).GetRoot();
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
}
