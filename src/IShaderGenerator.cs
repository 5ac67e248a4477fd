/// <summary>
/// A shader source generator: given the translated program, its stages and the output folders,
/// <see cref="Generate"/> writes one shader file per class.
/// </summary>
internal interface IShaderGenerator
{
    CodeLibrary Program { get; set; }

    NameMapping[] Stages { get; set; }

    FilePath FallbackRoot { get; set; }

    FilePath RootNode { get; set; }

    FilePath NamespaceRoot { get; set; }

    void Generate();
}
