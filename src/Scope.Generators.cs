/// <summary>
/// What the generators take from the scope: module and assembly names for the export macros and
/// include files, and the comment that heads every generated file.
/// </summary>
internal sealed partial class Scope
{
    /// <summary>
    /// The last part of the root namespace: "Tinman.Core" gives "Core".
    /// </summary>
    public string ModuleName
    {
        get
        {
            string name = RootNamespace ?? "";
            return name.Substring(name.LastIndexOf('.') + 1);
        }
    }

    /// <summary>
    /// The name of the assembly the project builds: the project name.
    /// </summary>
    public string AssemblyName => ProjectName;

    /// <summary>
    /// The header of a generated file: its name, then the workspace's source text.
    /// </summary>
    public string CreateHeader(string fileName)
    {
        if (string.IsNullOrEmpty(SourceText))
            return fileName;
        return fileName + "\n\n" + SourceText;
    }
}
