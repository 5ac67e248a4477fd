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
    public string aivo;

    /// <summary>
    /// The path of the workspace.
    /// </summary>
    public string aivs;

    /// <summary>
    /// The declarations of the project.
    /// </summary>
    public DeclarationBase[] aivt;

    /// <summary>
    /// The declarations of the workspace projects with split internals that this model accepts.
    /// </summary>
    public DeclarationBase[] aivu;

    /// <summary>
    /// The target namespace of the project.
    /// </summary>
    public Context aivv;

    /// <summary>
    /// True for the second pass, which writes only this project into the prefixed target folder.
    /// </summary>
    public bool aivn;

    public Scope aivp;

    /// <summary>
    /// True when non-public declarations are split off (minified, kept apart in the IDE projects).
    /// </summary>
    public bool aivq;

    /// <summary>
    /// The generator settings taken from the target and project properties.
    /// </summary>
    public readonly BuildFlags.Values aivr = new BuildFlags.Values();

    /// <summary>
    /// Applies the settings once they are all set.
    /// </summary>
    internal abstract void __nddb2ee5d167e3970d20fedf3();

    /// <summary>
    /// Writes the generated files for the given target.
    /// </summary>
    internal abstract void __n5cc8e732b5631df299ce9016(BuildTarget target);

    /// <summary>
    /// Reports the native code blocks found in the generated files.
    /// </summary>
    internal abstract void __n975e9af3745c3aacf3f48ae9(BlockHandler writer, ReportHandler p);

    /// <summary>
    /// True for a declaration of another project that this model keeps track of: one that is
    /// split off as internal.
    /// </summary>
    internal virtual bool __n56313129f482f5c0a3a00051(DeclarationBase item)
    {
        return InternalsHelper.IsInternal(item);
    }
}
