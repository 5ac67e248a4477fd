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
}
