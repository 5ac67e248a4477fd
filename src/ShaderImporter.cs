using System.Text;

/// <summary>
/// Reads a GL shader source: <c>#include "file"</c> lines are replaced by the file (found next to
/// the including one, each taken once), and the defines go right after the <c>#version</c> line.
/// </summary>
internal sealed class ShaderImporter
{
    private readonly ConfigHashMap<string, bool> included = new ConfigHashMap<string, bool>(8);

    public string Read(FilePath path, ConfigHashMap<string, bool> defines)
    {
        StringBuilder source = new StringBuilder();
        Append(source, path, defines);
        return source.ToString();
    }

    private void Append(StringBuilder source, FilePath path, ConfigHashMap<string, bool> defines)
    {
        included.Put(path.DisplayText, true);
        foreach (string line in path.ReadAllText().Split('\n'))
        {
            string text = line.Trim();
            if (text.StartsWith("#include"))
            {
                string name = text.Substring(8).Trim().Trim('"', '<', '>');
                FilePath file = path.WithName(name);
                if (!included.ContainsKey(file.DisplayText))
                {
                    Append(source, file, null);
                }
                continue;
            }
            source.Append(line.TrimEnd('\r')).Append('\n');
            if (defines != null && text.StartsWith("#version"))
            {
                foreach (MapEntry<string, bool> define in defines)
                {
                    source.Append("#define ").Append(define.pio).Append(define.pip ? " 1\n" : " 0\n");
                }
                defines = null;
            }
        }
    }
}
