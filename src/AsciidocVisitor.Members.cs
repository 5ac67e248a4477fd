/// <summary>The state of an Asciidoc visitor: its output, paths and markers.</summary>
internal sealed partial class AsciidocVisitor
{
    private static readonly object listToken;
    private static readonly object lastToken;
    private static readonly LogChannel logCategory;

    private CodeWriter output;
    private AsciidocContentWriter writer;

    /// <summary>The folders image sources are resolved against, made relative to, and copied under.</summary>
    private readonly FilePath imageSourceBase;
    private readonly FilePath imageRoot;
    private readonly FilePath imageOutputDirectory;

    /// <summary>The folders relative document links are resolved against and made relative to.</summary>
    private readonly FilePath documentSourceBase;
    private readonly FilePath documentRoot;

    /// <summary>True inside a table cell, where a bare "|" would end the cell.</summary>
    private readonly bool escapePipes;

    internal AsciidocVisitor(CodeWriter output, FilePath imageSourceBase, FilePath imageRoot, FilePath imageOutputDirectory, FilePath documentSourceBase, FilePath documentRoot, bool escapePipes)
        : base(false)
    {
        this.output = output;
        writer = new AsciidocContentWriter(output);
        this.imageSourceBase = imageSourceBase;
        this.imageRoot = imageRoot;
        this.imageOutputDirectory = imageOutputDirectory;
        this.documentSourceBase = documentSourceBase;
        this.documentRoot = documentRoot;
        this.escapePipes = escapePipes;
    }
}
