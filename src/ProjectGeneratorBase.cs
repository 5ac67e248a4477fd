/// <summary>
/// A code generator for one target language: builds the generation model of a project.
/// </summary>
internal interface ProjectGeneratorBase
{
    string Name { get; }

    /// <summary>
    /// The language name under the name the project updaters use.
    /// </summary>
    string aibb => Name;

    FileContext BuildProjectModel(Project project, BuildTarget target, bool generationPass = false);
}
