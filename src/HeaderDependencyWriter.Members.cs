using System.Linq;

sealed partial class HeaderDependencyWriter
{
    /// <summary>
    /// The folder a type's header is included from: the base path, then one folder per segment of
    /// the type's namespace, as in "Base/A/B" for a type in A.B.
    /// </summary>
    string GetIncludeDirectory(DeclarationBase target)
    {
        string folder = target.ContainingType.Names.aidf.GetSegments().JoinWith("/");
        return string.IsNullOrEmpty(basePath) ? folder : basePath + "/" + folder;
    }

    /// <summary>
    /// Declares the friend types inside the class body: the types whose headers
    /// <see cref="EmitFriendIncludes"/> includes, the declared type itself left out.
    /// </summary>
    public void WriteInnerDeclarations(SourceWriter writer, DeclarationBase node)
    {
        CodeExtensions.WriteSortedItems<DeclarationBase, DeclarationBase>(writer, writer.SuppressWrap ? null : "Declare friend types.", node, includedTypes.Where(included => included != type), CodeExtensions.CompareByName, new ItemFormatter<DeclarationBase>(FormatFriendDeclaration), null, true);
    }
}
