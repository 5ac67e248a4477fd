/// <summary>
/// A code generator for one target language: builds the generation model of a project.
/// </summary>
internal interface ProjectGeneratorBase
{
    string Name { get; }

    FileContext BuildProjectModel(Project a, BuildTarget b, bool x = false);
}
