using System.Collections.Generic;
using System.IO;

/// <summary>
/// Base of the per-language source generators: the generation model of one project (its
/// declarations, output directory and scope) plus the file handling every generator shares.
/// A generator is its own default <see cref="NameProvider"/>.
/// </summary>
internal abstract class GeneratorBase : FileContext, NameProvider
{
    /// <summary>
    /// Files found by <see cref="CleanOutput"/> and not written since; <see cref="FinishOutput"/>
    /// deletes them.
    /// </summary>
    private readonly HashSet<string> staleFiles = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The kinds of native code block this generator's output can hold.
    /// </summary>
    public abstract NativeBlockPlacement[] ReferencedTypes { get; }

    /// <summary>
    /// False for an existing file that the generator does not own.
    /// </summary>
    public abstract bool IsNameAllowed(string fileName);

    /// <summary>
    /// Reports the native code blocks found in the generated files.
    /// </summary>
    public abstract void EmitUnit(BlockHandler writer, ReportHandler report);

    public abstract void Generate(GenerationContext context);

    public abstract string GetFieldName(Symbol field);

    public abstract string GetMemberName(ParameterDeclaration member);

    public abstract string GetClassName(DeclarationBase declaration, bool useQualifiers = false);

    /// <summary>
    /// Applies the generator arguments once they are all set.
    /// </summary>
    public abstract void ValidateSettings();

    /// <summary>
    /// Non-public declarations are split off in the second pass, unless the output is for an IDE.
    /// </summary>
    internal sealed override void ApplySettings()
    {
        SplitsInternals = IsSecondPass && !Settings.Has(BuildFlags.jus);
        ValidateSettings();
    }

    internal sealed override void WriteFiles(BuildTarget target)
    {
        Generate(target);
    }

    internal sealed override void ReportNativeBlocks(BlockHandler writer, ReportHandler report)
    {
        EmitUnit(writer, report);
    }

    /// <summary>
    /// The generator settings.
    /// </summary>
    protected BuildFlags.Values Arguments => Settings;

    /// <summary>
    /// The directory generated files go to.
    /// </summary>
    protected string ExecutionDirectory => OutputFolder;

    /// <summary>
    /// The declarations of the project.
    /// </summary>
    protected IEnumerable<DeclarationBase> Types => Declarations;

    protected Scope Scope => ProjectScope;

    /// <summary>
    /// Marks every file matching the pattern below the given subfolder of the output directory as
    /// stale; files not written again before <see cref="FinishOutput"/> are deleted.
    /// </summary>
    protected void CleanOutput(string pattern, string[] subPath)
    {
        string folder = LocalPath(Path.Combine(ExecutionDirectory, Path.Combine(subPath)));
        if (!Directory.Exists(folder))
            return;
        foreach (string file in Directory.GetFiles(folder, pattern, SearchOption.AllDirectories))
            staleFiles.Add(Path.GetFullPath(file));
    }

    /// <summary>
    /// Sets the options every emitter of this generator shares: with internals split off,
    /// non-public declarations are written minified.
    /// </summary>
    protected void ConfigureEmitter(SourceWriterBase emitter)
    {
        emitter.HasStyle = SplitsInternals;
    }

    /// <summary>
    /// Writes a generated file; a file whose content is unchanged is left untouched, which keeps
    /// its timestamp.
    /// </summary>
    protected void WriteOutput(string fileName, string text)
    {
        fileName = LocalPath(fileName);
        staleFiles.Remove(Path.GetFullPath(fileName));
        if (File.Exists(fileName) && File.ReadAllText(fileName) == text)
            return;
        File.WriteAllText(fileName, text);
    }

    /// <summary>
    /// Deletes the stale files left from an earlier run.
    /// </summary>
    protected void FinishOutput()
    {
        foreach (string file in staleFiles)
            File.Delete(file);
        staleFiles.Clear();
    }

    /// <summary>
    /// Creates the folder that is to hold the given file.
    /// </summary>
    protected static void EnsureDirectory(string fileName)
    {
        string folder = Path.GetDirectoryName(Path.GetFullPath(LocalPath(fileName)));
        if (!string.IsNullOrEmpty(folder))
            Directory.CreateDirectory(folder);
    }

    /// <summary>
    /// Generators build paths with backslashes; elsewhere than on Windows they become the local
    /// separator.
    /// </summary>
    private static string LocalPath(string path)
    {
        return Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', Path.DirectorySeparatorChar);
    }
}
