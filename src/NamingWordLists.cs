/*
 * Keeps three word lists (reserved, dictionary and abbreviation), which can be filled from the
 * files a project file names, and builds cached lookup objects from them on first use. Loading a
 * list drops the cache built from it, so the next ReservedWordSet or DictionaryWordSet access
 * rebuilds it with the new words. CreateSession hands this object to a new ProjectBuilder, and the
 * static Rules array holds the checker instances in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class NamingWordLists
{
    /// <summary>
    /// Cache for ReservedWordSet; null until first read and reset whenever reserved words are
    /// loaded.
    /// </summary>
    private ReservedWordRule reservedWordSet;
    /// <summary>
    /// Cache for DictionaryWordSet, which covers dictionary and abbreviation words together; reset
    /// when either list grows.
    /// </summary>
    private BuildLock dictionaryWordSet;
    private readonly KeyBuffer<string> abbreviationWords;
    private readonly KeyBuffer<string> dictionaryWords;
    private readonly KeyBuffer<string> reservedWords;

    /// <summary>
    /// Without a project file the lists start empty. With one, each listed word list is loaded, its
    /// path resolved against the project file, before the project ids are verified and the projects
    /// resolved.
    /// </summary>
    public NamingWordLists(ProjectFile projectFile = null)
    {
        this.dictionaryWords = new KeyBuffer<string>(12);
        this.abbreviationWords = new KeyBuffer<string>(12);
        this.reservedWords = new KeyBuffer<string>(12);
        if (projectFile == null)
            return;
        foreach (WordListEntry entry in projectFile.WordLists)
            this.LoadWordList(projectFile.ResolvePath(entry.Path.aidf), entry.Kind.aidi);
        projectFile.VerifyProjectIds();
        projectFile.ResolveProjects();
    }

    public void LoadWordList(FilePath path, WordListFlavour kind)
    {
        KeyBuffer<string> words;
        switch (kind)
        {
            case WordListFlavour.Reserved:
                words = this.reservedWords;
                this.reservedWordSet = null;
                break;
            case WordListFlavour.Dictionary:
                words = this.dictionaryWords;
                this.dictionaryWordSet = null;
                break;
            // Designation lists share the abbreviation buffer, and both feed the dictionary set,
            // which is why that cache is cleared here too.
            case WordListFlavour.Abbreviation:
            case WordListFlavour.Designation:
                words = this.abbreviationWords;
                this.dictionaryWordSet = null;
                break;
            // Any other flavour is ignored and no file is read.
            default:
                return;
        }
        // The file is read as UTF-8; each entry FromText yields is trimmed, and blank ones are
        // dropped before being added.
        words.AddRange(DocCommentParser.FromText(PathExtensions.ReadAllText(path, TextEncoding.Utf8, false)).Select(line => line.Trim()).Where(line => line.Length > 0));
    }

    public ProjectBuilder CreateSession(Workspace workspace)
    {
        // The workspace is prepared before the builder is created with it.
        workspace.PrepareSession();
        return new ProjectBuilder(this, workspace);
    }

    internal ReservedWordRule ReservedWordSet => this.reservedWordSet ?? (this.reservedWordSet = new ReservedWordRule(this.reservedWords));

    /// <summary>
    /// Dictionary words followed by abbreviation words go into one CaseInsensitiveSet, wrapped in a
    /// BuildLock.
    /// </summary>
    internal BuildLock DictionaryWordSet => this.dictionaryWordSet ?? (this.dictionaryWordSet = new BuildLock(new CaseInsensitiveSet(this.dictionaryWords.Concat(this.abbreviationWords), new string[0])));

    /// <summary>
    /// Static checker list shared by all instances, kept in a fixed order.
    /// </summary>
    internal static readonly Checker<CoreTypeRegistry>[] Rules = new Checker<CoreTypeRegistry>[]
    {
        NonPublicConstructorCheck.Instance,
        AssertionAttributeCheck.Instance,
        DelegateUsageCheck.Instance,
        StaticTemplateCheck.Instance,
        UnknownTypeCheck.Instance,
        AttributeTargetCheck.Instance,
        RuntimeGenericTestCheck.Instance,
        NativeRegionCheck.Instance,
        ConstantInitializerCheck.Instance,
        IncludeDependencyCheck.Instance,
        CreationExpressionCheck.Instance,
        DebugStatementCheck.Instance,
        DelegateRules.Instance,
        ExceptionDocumentationRules.Instance,
        EnumRules.Instance,
        ExceptionFactoryRules.Instance,
        ExpressionRules.Instance,
        SideEffectRules.Instance,
        MemberNameRules.Instance,
        ByRefRules.Instance,
        QualifiedNameRules.Instance,
        pv.Instance,
        pw.Instance,
        pz.Instance,
        qb.Instance,
        qe.Instance,
        qj.Instance,
        qo.Instance,
        qq.Instance,
        qu.Instance,
        qx.Instance,
        VirtualCallCheck.Instance,
        ConstructorVirtualCallCheck.Instance,
        BoxingCheck.Instance,
        DisposeRules.Instance
    };
}
