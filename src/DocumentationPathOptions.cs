/// <summary>
/// Validates the configured documentation paths and reports each problem to an ErrorCollector. The
/// Antora YAML path is required and must name an existing file. The optional paths are resolved
/// with ResolveBeside against that path, except the document index path, which is resolved beside
/// the document root after the root is itself resolved. Problems with API types entries are raised
/// as warnings inside a selected item, while the other paths are reported per part. The document
/// index and root paths must be given together or not at all.
/// </summary>
internal sealed class DocumentationPathOptions : DisposableBase, IDescribable
{
    private FilePath antoraYmlPath;
    private FilePath[] apiTypesPaths;
    private FilePath bcdPath;
    private FilePath documentIndexPath;
    private FilePath documentRootPath;
    private FilePath nativeLibrariesPath;

    /// <summary>
    /// <para>Initializes a new instance of the <see cref="DocumentationPathOptions"/> class.</para>
    /// </summary>
    public DocumentationPathOptions() : base(true) { }

    public void ValidateOptions(ErrorCollector errors)
    {
        if (antoraYmlPath == null)
        {
            errors.ReportPart("PathAntoraYml", ConfigMessageFactory.Required(), null);
        }
        else if (!PathExtensions.IsFile(antoraYmlPath))
        {
            errors.ReportPart("PathAntoraYml", ConfigMessageFactory.FileNotFound(antoraYmlPath, ConfigMessageKind.NotFound), null);
        }

        // Each API types entry is checked inside a selected part and item. Every SelectPart and
        // SelectItem call here is matched by a Leave once its checks finish.
        if (apiTypesPaths != null)
        {
            errors.SelectPart("PathApiTypes", null);
            for (var index = 0; index < apiTypesPaths.Length; index++)
            {
                errors.SelectItem(index, null);
                if (apiTypesPaths[index] == null)
                {
                    // A null entry is warned about as required rather than skipped.
                    errors.Warn(ConfigMessageFactory.Required());
                }
                else if (!PathExtensions.IsDirectory(apiTypesPaths[index].ResolveBeside(antoraYmlPath)))
                {
                    errors.Warn(ConfigMessageFactory.DirectoryNotFound(apiTypesPaths[index], ConfigMessageKind.NotFound));
                }

                errors.Leave();
            }

            errors.Leave();
        }

        if (bcdPath != null)
        {
            if (!PathExtensions.IsFile(bcdPath.ResolveBeside(antoraYmlPath)))
            {
                errors.ReportPart("PathBcd", ConfigMessageFactory.FileNotFound(bcdPath, ConfigMessageKind.NotFound), null);
            }
        }

        if (documentRootPath != null)
        {
            if (!PathExtensions.IsFile(documentRootPath.ResolveBeside(antoraYmlPath)))
            {
                errors.ReportPart("PathDocumentRoot", ConfigMessageFactory.FileNotFound(documentRootPath, ConfigMessageKind.NotFound), null);
            }
        }

        if (documentIndexPath != null)
        {
            // When documentRootPath is null, the null-conditional passes null as the base to
            // ResolveBeside. The XOR check below also reports that case.
            if (!PathExtensions.IsDirectory(documentIndexPath.ResolveBeside(documentRootPath?.ResolveBeside(antoraYmlPath))))
            {
                errors.ReportPart("PathDocumentIndex", ConfigMessageFactory.DirectoryNotFound(documentIndexPath, ConfigMessageKind.NotFound), null);
            }
        }

        // XOR is true only when exactly one path is null. For example, an index with no root gives
        // true ^ false = true, so an error is reported. Setting both, or neither, passes this
        // check.
        if (documentIndexPath == null ^ documentRootPath == null)
        {
            errors.ReportPart("PathDocument(Index|Root)", ConfigMessageFactory.FromMessage("Should specify either none or both properties.", ConfigMessageKind.Invalid), null);
        }

        if (nativeLibrariesPath != null)
        {
            if (!PathExtensions.IsDirectory(nativeLibrariesPath.ResolveBeside(antoraYmlPath)))
            {
                errors.ReportPart("PathNativeLibraries", ConfigMessageFactory.DirectoryNotFound(nativeLibrariesPath, ConfigMessageKind.NotFound), null);
            }
        }
    }

    public static readonly LogChannel Logger = LogFactory.GetChannel("CodeX.Framework.Generator.Asciidoc.DocumentationGenerator");
}
