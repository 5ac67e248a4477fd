using System.Linq;
using Xunit;
using static CxModel;

public class AnalysisTests
{
    [Fact]
    public void CaseInsensitiveSet_MatchesAcronymsInAnyCaseButKeywordsOnlyExactly()
    {
        var set = new CaseInsensitiveSet(new[] { "Xml" }, new[] { "iOS" });

        Assert.True(set.ContainsIgnoreCase("XML"));
        Assert.True(set.ContainsIgnoreCase("xml"));
        Assert.True(set.ContainsIgnoreCase("iOS"));
        Assert.False(set.ContainsIgnoreCase("IOS"));
    }

    /// <summary>The model the translator builds from a parsed unit (ProjectBuilder.ParseSources).</summary>
    private static CoreTypeRegistry Registry(CodeUnit unit)
    {
        var registry = new CoreTypeRegistry();
        registry.Entries.Add(ErrorFactory2.ConvertNamespace(unit, FilePath.Parse("/src/Color.cs")));
        return registry;
    }

    private static DiagnosticCollector Analyze(Checker<CoreTypeRegistry> rule, CodeUnit unit)
    {
        var diagnostics = new DiagnosticCollector();
        rule.Analyze(Registry(unit), diagnostics);
        return diagnostics;
    }

    [Fact]
    public void EnumRules_ReportMissingZeroAndGaps_AndNothingForAContiguousEnum()
    {
        Diagnostic[] found = Analyze(EnumRules.Instance, TranslatorModelTests.EnumUnit(1, 3)).AllResults;

        Assert.Equal(2, found.Length);
        Assert.Contains(found, d => d.Severity == DiagnosticSeverity.Warning && d.Description.Contains("ordinal value 0"));
        Assert.Contains(found, d => d.Severity == DiagnosticSeverity.Suggestion && d.Description.Contains("contiguous"));
        Assert.Empty(Analyze(EnumRules.Instance, TranslatorModelTests.EnumUnit(0, 1, 2)).AllResults);
    }

    [Fact]
    public void DiagnosticCollector_GroupsBySeverityAndPrintsEachHeaderOnce()
    {
        CoreTypeRegistry registry = CxModel.Registry(TranslatorModelTests.EnumUnit(1, 3));
        var diagnostics = new DiagnosticCollector();
        EnumRules.Instance.Analyze(registry, diagnostics);
        EnumRules.Instance.Analyze(registry, diagnostics);

        string[] lines = diagnostics.ToString().Split('\n');
        Assert.Equal(2, lines.Count(line => line.Contains("/src/Color.cs")));
        Assert.Equal(1, lines.Count(line => line.Contains("Missing default enum item")));
        Assert.True(lines.ToList().FindIndex(line => line.StartsWith("[Suggestion]")) < lines.ToList().FindIndex(line => line.StartsWith("[Warning]")));
    }

    [Fact]
    public void RuleRunner_WithFirstSet_RunsNothingOnceResultsExist()
    {
        CoreTypeRegistry registry = CxModel.Registry(TranslatorModelTests.EnumUnit(1, 3));
        var runner = new RuleRunner<CoreTypeRegistry>().AddRules(EnumRules.Instance, BoxingCheck.Instance);
        var diagnostics = new DiagnosticCollector();

        runner.RunRules(registry, diagnostics, true);
        Assert.Equal(2, diagnostics.AllResults.Length);
        runner.RunRules(registry, diagnostics, true);
        Assert.Equal(2, diagnostics.AllResults.Length);
        runner.RunRules(registry, diagnostics, false);
        Assert.Equal(4, diagnostics.AllResults.Length);
        Assert.Equal(2, diagnostics.CountResults());
    }

    [Fact]
    public void ExceptionDocumentation_ReportsUndocumentedPublicTypesOnly()
    {
        CodeUnit publicEnum = TranslatorModelTests.EnumUnit(RenderFlags.Public, new[] { "None" }, new long[] { 0 });

        Diagnostic found = Assert.Single(Analyze(ExceptionDocumentationRules.Instance, publicEnum).AllResults);
        Assert.Equal("Type has no documentation.", found.Description);
        Assert.EndsWith("Demo.Model.Color", found.Section);
        Assert.Empty(Analyze(ExceptionDocumentationRules.Instance, TranslatorModelTests.EnumUnit(0)).AllResults);
    }

    [Fact]
    public void MemberNameRules_ReportAMemberNamedLikeItsType()
    {
        CodeUnit clash = TranslatorModelTests.EnumUnit(RenderFlags.None, new[] { "None", "Color" }, new long[] { 0, 1 });

        Diagnostic found = Assert.Single(Analyze(MemberNameRules.Instance, clash).AllResults);
        Assert.Equal(DiagnosticSeverity.Error, found.Severity);
        Assert.Empty(Analyze(MemberNameRules.Instance, TranslatorModelTests.EnumUnit(0, 1)).AllResults);
    }

    [Fact]
    public void NativeRegionCheck_ReportsATypeDeclaredTwice()
    {
        var registry = Registry(TranslatorModelTests.EnumUnit(0, 1));
        registry.Entries.Add(ErrorFactory2.ConvertNamespace(TranslatorModelTests.EnumUnit(0, 1), FilePath.Parse("/src/Copy.cs")));
        var diagnostics = new DiagnosticCollector();
        NativeRegionCheck.Instance.Analyze(registry, diagnostics);

        Diagnostic found = Assert.Single(diagnostics.AllResults);
        Assert.StartsWith("Duplicate GUID", found.Description);
        Assert.Equal("/src/Copy.cs", found.Name);
        Assert.Empty(Analyze(NativeRegionCheck.Instance, TranslatorModelTests.EnumUnit(0, 1)).AllResults);
    }

    [Fact]
    public void UnknownTypeCheck_ReportsOnlyTheUnresolvedBaseType()
    {
        CoreTypeRegistry registry = TranslatorModelTests.ClassRegistry();
        registry.Entries.Add(ErrorFactory2.ConvertNamespace(TranslatorModelTests.ClassUnit("Demo", "Other", "Demo.Missing"), FilePath.Parse("/src/Other.cs")));
        var diagnostics = new DiagnosticCollector();
        UnknownTypeCheck.Instance.Analyze(registry, diagnostics);

        Diagnostic found = Assert.Single(diagnostics.AllResults);
        Assert.Equal(DiagnosticSeverity.Error, found.Severity);
        Assert.Contains("Demo.Missing", found.Description);
        Assert.Equal("/src/Other.cs", found.Name);
    }

    [Fact]
    public void TypeRules_StayQuietOnAValidClassHierarchy()
    {
        CoreTypeRegistry registry = TranslatorModelTests.ClassRegistry();
        var diagnostics = new DiagnosticCollector();
        new RuleRunner<CoreTypeRegistry>()
            .AddRules(UnknownTypeCheck.Instance, QualifiedNameRules.Instance, StaticTemplateCheck.Instance, IncludeDependencyCheck.Instance, NonPublicConstructorCheck.Instance, MemberNameRules.Instance, NativeRegionCheck.Instance)
            .RunRules(registry, diagnostics, false);

        Assert.Empty(diagnostics.AllResults);
    }

    private static Expression Assign(string left, string right) => new BinaryExpression(Ref(left), Level.Assign, Ref(right));

    private static string[] Found(CoreTypeRegistry registry, Checker<CoreTypeRegistry> rule)
        => CxModel.Analyze(registry, rule).AllResults.Select(d => d.Severity + ": " + d.Description).ToArray();

    [Fact]
    public void CallRules_ReportByRefConflictsNestedSideEffectsAndBoxing()
    {
        CoreTypeRegistry registry = CxModel.Registry(Class("Demo", RenderFlags.Public, 0, "Foo", null,
            Method(RenderFlags.Public, "void", "Take", new[] { Param("object", "p"), Param("object", "q", 0) }),
            Method(RenderFlags.Public, "void", "Use", new[] { Param("object", "a", 0), Param("Foo", "f") },
                Call(Ref("Take"), Ref("a"), Ref("a")), Call(Ref("Take"), Assign("a", "f"), Assign("a", "f"))),
            Method(RenderFlags.Public, "object", "Get", new[] { Param("Foo", "f") }, new ReturnStatement(Ref("f")))));

        Assert.Equal("Warning: By-reference parameter 'a' of enclosing method is passed as argument both by-value and by-reference!", Assert.Single(Found(registry, ByRefRules.Instance)));
        Assert.Equal("Error: Expressions with more than one side effect must not be nested!", Assert.Single(Found(registry, SideEffectRules.Instance)));
        Assert.Empty(Found(registry, BoxingCheck.Instance));
    }

    [Fact]
    public void ConstructorRules_ReportVirtualCallsAndPublicConstructorsOfInternalTypes()
    {
        CoreTypeRegistry registry = CxModel.Registry(
            Class("Demo", RenderFlags.Public, 0, "Foo", null, Method(RenderFlags.Public | RenderFlags.Virtual, "void", "Run", new ParameterInfo[0])),
            Class("Demo", RenderFlags.Internal, 0, "Bar", null));
        Constructor(registry, "Demo.Foo", Modifiers.Public, Call(Ref("Run")));
        Constructor(registry, "Demo.Bar", Modifiers.Public);
        Constructor(registry, "Demo.Bar", Modifiers.Internal);

        Assert.Equal("Error: Virtual method call in constructor!", Assert.Single(Found(registry, ConstructorVirtualCallCheck.Instance)));
        Diagnostic found = Assert.Single(CxModel.Analyze(registry, NonPublicConstructorCheck.Instance).AllResults);
        Assert.Equal(DiagnosticSeverity.Warning, found.Severity);
        Assert.EndsWith("Demo.Bar", found.Section);
    }

    [Fact]
    public void DelegateAndThrowsRules_ReportDelegateOverloadsAndUnresolvedThrowsComments()
    {
        var handler = new DelegateSymbol(RenderFlags.Public, Type("void"), new MethodName("Handler"), null, new ArrayList<AttributeSymbol>(1),
            new ArrayList<TypeParameterConstraint>(1), new ArrayList<ParameterInfo>(1));
        CoreTypeRegistry registry = CxModel.Registry(new CodeUnit(null, Name("Demo"), handler),
            Class("Demo", RenderFlags.Public, 0, "Foo", null,
                Method(RenderFlags.Public, "void", "On", new[] { Param("object", "h") }),
                Method(RenderFlags.Public, "void", "On", new[] { Param("Handler", "h") }),
                Method(RenderFlags.Public, "void", "Run", new ParameterInfo[0], new CommentBlock(new DocCommentParser("THROWS: Demo.Missing")))));

        Assert.Equal(2, Found(registry, DelegateRules.Instance).Count(d => d == "Error: Overloaded methods with delegate parameters are not supported!"));
        Assert.Equal("Error: Unresolved throws specifier in comment.", Assert.Single(Found(registry, ThrowsSpecifierRules.Instance)));
    }

    [Fact]
    public void DisposeRules_ReportAClassHoldingADisposableWithoutDisposal()
    {
        CoreTypeRegistry registry = CxModel.Registry(Class("System", RenderFlags.Public, 1, "IDisposable", null),
            Class("Demo", RenderFlags.Public, 0, "Res", new[] { "System.IDisposable" }),
            Class("Demo", RenderFlags.Public, 0, "Holder", null, Field(RenderFlags.Private, "Res", "res")),
            Class("Demo", RenderFlags.Public, 0, "Plain", null, Field(RenderFlags.Private, "object", "item")));

        Diagnostic found = Assert.Single(CxModel.Analyze(registry, DisposeRules.Instance).AllResults);
        Assert.Equal("Class is missing disposal method.", found.Description);
        Assert.EndsWith("Demo.Holder", found.Section);
    }

    /// <summary>A session on a project file loaded as translate loads it, its model holding System.object and the units as ParseSources converts them.</summary>
    internal static ProjectBuilder Session(params CodeUnit[] units)
    {
        string path = System.IO.Path.GetTempFileName();
        System.IO.File.WriteAllText(path, "<codex><project name=\"Demo\" tag=\"d\" psi=\"d.psi\"><project-id guid=\"3f2a6c1e-8b4d-4e57-9a0c-5d7e1b2f4a68\"/><input default=\"Include\"/></project></codex>");
        var file = new ProjectFile();
        file.LoadFile(FilePath.Parse(path));
        System.IO.File.Delete(path);
        Workspace workspace = file.Projects.First();
        workspace.Options.Target = CxModel.Registry(units);
        return new NamingWordLists(file).CreateSession(workspace);
    }

    [Fact]
    public void Validate_ShowsTheSourceOfAFindingOnAConvertedEnum()
    {
        Diagnostic found = Session(TranslatorModelTests.EnumUnit(0, 1)).Validate(false).AllResults.First(d => d.Body != null);

        Assert.Contains("Item0 = 0", found.Body);
    }

    [Fact]
    public void Validate_RunsTheLaterRulesOnceTheParseStepsHandTheEnumTypeToItsItems()
    {
        ProjectBuilder session = Session(TranslatorModelTests.EnumUnit(1, 2));
        session.Project.Options.Target.ResetState();
        session.Project.Options.Target.ApplyDefaults();

        string[] found = session.Validate(false).AllResults.Select(d => d.Description).ToArray();

        Assert.Contains("Missing default enum item with ordinal value 0!", found);
        Assert.DoesNotContain("Invalid or missing value!", found);
    }

    [Fact]
    public void BoxingCheck_ReportsAStructReturnedAsObjectOnly()
    {
        CoreTypeRegistry registry = CxModel.Registry(Class("Demo", RenderFlags.Public, -1, "Point", null),
            Class("Demo", RenderFlags.Public, 0, "Foo", null,
                Method(RenderFlags.Public, "object", "Box", new[] { Param("Point", "p") }, new ReturnStatement(Ref("p"))),
                Method(RenderFlags.Public, "object", "Keep", new[] { Param("Foo", "f"), Param("object", "o") }, new ReturnStatement(Ref("f")), new ReturnStatement(Ref("o")))));

        Assert.Equal("Error: Boxing of non-object values is not supported.", Assert.Single(Found(registry, BoxingCheck.Instance)));
    }

    [Fact]
    public void DisposeRules_LetAMethodReturnAndPassOnBorrowedValues()
    {
        CoreTypeRegistry registry = CxModel.Registry(Class("Demo", RenderFlags.Public, 0, "Foo", null,
            Field(RenderFlags.Private, "Foo", "next"),
            Method(RenderFlags.Public, "void", "Take", new[] { Param("Foo", "f") }),
            Method(RenderFlags.Public, "Foo", "Pass", new[] { Param("Foo", "f") }, Call(Ref("Take"), Ref("next")), new ReturnStatement(Ref("f")))));

        Assert.Empty(Found(registry, DisposeRules.Instance));
    }

    private static ArrayList<AttributeSymbol> Attributes(params string[] names)
    {
        var attributes = new ArrayList<AttributeSymbol>(1);
        foreach (string name in names)
            attributes.Add(new AttributeSymbol(Type(name), ArrayUtil2<Expression>.Wrap(new Expression[0])));
        return attributes;
    }

    /// <summary>"new Res()"</summary>
    private static Expression NewRes() => CxStatements.New(Type("Res"));

    /// <summary>
    /// "namespace System { public interface IDisposable { [ArrayCleanup] void Dispose(); } }", "namespace Demo { public class Res :
    /// IDisposable { public void Dispose() { } } }" and "namespace Demo { public class User { public void Keep(Res r) { }
    /// public void Take([Configure] Res r) { } members } }".
    /// </summary>
    private static CoreTypeRegistry DisposableUser(params MemberEntry[] members)
    {
        var dispose = new OverloadCandidate(RenderFlags.None, Type("void"), new MethodName("Dispose"), null, Attributes("ArrayCleanup"),
            new ArrayList<TypeParameterConstraint>(1), ArrayUtil2<ParameterInfo>.Wrap(new ParameterInfo[0]), null);
        var taken = new ParameterInfo(new ConstantSymbol(new MethodName("r"), Type("Res")), 1, false, Attributes("Configure"));
        var take = new OverloadCandidate(RenderFlags.Public, Type("void"), new MethodName("Take"), null, Attributes(),
            new ArrayList<TypeParameterConstraint>(1), ArrayUtil2<ParameterInfo>.Wrap(taken), Body());
        return CxModel.Registry(Class("System", RenderFlags.Public, 1, "IDisposable", null, dispose),
            Class("Demo", RenderFlags.Public, 0, "Res", new[] { "System.IDisposable" }, Method(RenderFlags.Public, "void", "Dispose", new ParameterInfo[0])),
            Class("Demo", RenderFlags.Public, 0, "User", null, new MemberEntry[] { Method(RenderFlags.Public, "void", "Keep", new[] { Param("Res", "r") }), take }.Concat(members).ToArray()));
    }

    [Fact]
    public void DisposeRules_ReportACreatedDisposableLeftUnheld_AndNotOneALocalHolds()
    {
        CoreTypeRegistry left = DisposableUser(Method(RenderFlags.Public, "void", "Run", new ParameterInfo[0], CxStatements.Do(NewRes())));
        CoreTypeRegistry held = DisposableUser(Method(RenderFlags.Public, "void", "Run", new ParameterInfo[0], CxStatements.Local(Type("Res"), "t", NewRes())));

        Assert.Equal("Error: Orphaned expression giving ownership.", Assert.Single(Found(left, DisposeRules.Instance)));
        Assert.Empty(Found(held, DisposeRules.Instance));
    }

    [Fact]
    public void DisposeRules_CheckACreatedDisposableArgumentAgainstItsParameter()
    {
        CoreTypeRegistry registry = DisposableUser(Method(RenderFlags.Public, "void", "Run", new ParameterInfo[0], Call(Ref("Keep"), NewRes()), Call(Ref("Take"), NewRes())));

        Assert.Equal("Error: Invalid ownership transfer: 'new Res()' / Invocation => None.", Assert.Single(Found(registry, DisposeRules.Instance)));
    }

    [Fact]
    public void DisposeRules_LetAMarkedMethodReturnACreatedDisposable_ButNotAnUnmarkedOneOrAParameterTakeIt()
    {
        var make = new OverloadCandidate(RenderFlags.Public, Type("Res"), new MethodName("Make"), null, Attributes("Configure"),
            new ArrayList<TypeParameterConstraint>(1), ArrayUtil2<ParameterInfo>.Wrap(new ParameterInfo[0]), Body(new ReturnStatement(NewRes())));
        CoreTypeRegistry marked = DisposableUser(make);
        CoreTypeRegistry unmarked = DisposableUser(Method(RenderFlags.Public, "Res", "Plain", new ParameterInfo[0], new ReturnStatement(NewRes())),
            Method(RenderFlags.Public, "void", "Set", new[] { Param("Res", "p") }, CxStatements.Assign(Ref("p"), NewRes())));

        Assert.Empty(Found(marked, DisposeRules.Instance));
        Assert.Equal(new[] { "Error: Invalid ownership transfer: 'new Res()' / Invocation => None.", "Error: Invalid ownership transfer: 'new Res()' / Invocation => None." }, Found(unmarked, DisposeRules.Instance));
    }

    [Fact]
    public void DictionaryRule_MatchesAnAbbreviationInAnyCase()
    {
        string path = System.IO.Path.GetTempFileName();
        System.IO.File.WriteAllText(path, "Xml\n");
        var lists = new NamingWordLists();
        lists.LoadWordList(FilePath.Parse(path), WordListFlavour.Abbreviation);
        System.IO.File.Delete(path);
        BuildLock rule = lists.DictionaryWordSet;
        DiagnosticCollector found = CxModel.Analyze(CxModel.Registry(Class("Demo", RenderFlags.Public, 0, "Foo", null, Field(RenderFlags.Private, "Foo", "xmlWidgetz"))), rule);
        rule.ReportUnknownWords();

        string[] words = found.AllResults.Select(d => d.Description).ToArray();
        Assert.Contains("Word 'Widgetz' is not in the dictionary.", words);
        Assert.DoesNotContain("Word 'xml' is not in the dictionary.", words);
    }
}
