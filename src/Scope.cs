/// <summary>
/// What a code generator is told about the workspace and project it generates: who owns it, what
/// it is, its root namespace, its version and the workspace's source text.
/// </summary>
internal sealed partial class Scope
{
    public readonly string Owner;
    public readonly string Description;
    public readonly string ProjectName;
    public readonly string RootNamespace;
    public readonly int Major;
    public readonly int Minor;
    public readonly string SourceText;

    public Scope(string owner, string description, string projectName, string rootNamespace, int major, int minor, string sourceText)
    {
        Owner = owner;
        Description = description;
        ProjectName = projectName;
        RootNamespace = rootNamespace;
        Major = major;
        Minor = minor;
        SourceText = sourceText;
    }

    public override string ToString()
    {
        return ProjectName + " v" + Major + "." + Minor;
    }
}
