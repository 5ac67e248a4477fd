/// <summary>
/// The generation model of one project for one build target: what <see cref="ProjectGenerator"/>
/// fills in (output folder, declarations, scope, settings) and the entry points the project
/// builder calls. <see cref="GeneratorBase"/> implements them for each language.
/// </summary>
internal abstract class FileContext
{
    /// <summary>
    /// The folder generated files go to.
    /// </summary>
    public string OutputFolder;

    /// <summary>
    /// The path of the workspace.
    /// </summary>
    public string WorkspacePath;

    /// <summary>
    /// The declarations of the project.
    /// </summary>
    public DeclarationBase[] Declarations;

    /// <summary>
    /// The declarations of the workspace projects with split internals that this model accepts.
    /// </summary>
    public DeclarationBase[] OtherDeclarations;

    /// <summary>
    /// The target namespace of the project.
    /// </summary>
    public Context TargetNamespace;

    /// <summary>
    /// True for the second pass, which writes only this project into the prefixed target folder.
    /// </summary>
    public bool IsSecondPass;

    public Scope ProjectScope;

    /// <summary>
    /// True when non-public declarations are split off (minified, kept apart in the IDE projects).
    /// </summary>
    public bool SplitsInternals;

    /// <summary>
    /// The generator settings taken from the target and project properties.
    /// </summary>
    public readonly BuildFlags.Values Settings = new BuildFlags.Values();

    /// <summary>
    /// Applies the settings once they are all set.
    /// </summary>
    internal abstract void ApplySettings();

    /// <summary>
    /// Writes the generated files for the given target.
    /// </summary>
    internal abstract void WriteFiles(BuildTarget target);

    /// <summary>
    /// Reports the native code blocks found in the generated files.
    /// </summary>
    internal abstract void ReportNativeBlocks(BlockHandler writer, ReportHandler report);

    /// <summary>
    /// True for a declaration of another project that this model keeps track of: one that is
    /// split off as internal.
    /// </summary>
    internal virtual bool AcceptsDeclaration(DeclarationBase item)
    {
        return InternalsHelper.IsInternal(item);
    }
}
