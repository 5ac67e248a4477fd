using System;
using System.IO;
using System.Linq;
using Xunit;

public class TranslatorModelTests
{
    private sealed class Node : ContextBase
    {
        public ContextBase Parent => null;

        public void OnAfterLoad()
        {
        }

        public void WriteTo(BinaryWriter writer, int mode)
        {
        }
    }

    [Fact]
    public void ReferenceTracker_CountsLinks_UntilTheLastOneIsRemoved()
    {
        var tracker = ReferenceTracker.Instance;
        var source = new Node();
        var target = new Node();
        tracker.AddReference(source, target);
        tracker.AddReference(source, target);

        tracker.RemoveReference(source, target);
        Assert.Same(target, tracker.FindReferencedBy(source, (ReferenceFilter<ContextBase, Node>)null).Single());
        Assert.Same(source, tracker.FindReferencedBy(target, (ReferenceFilter<Node, ContextBase>)null).Single());

        tracker.RemoveReference(source, target);
        Assert.Empty(tracker.FindReferencedBy(source, (ReferenceFilter<ContextBase, Node>)null));
        Assert.Empty(tracker.FindReferencedBy(target, (ReferenceFilter<Node, ContextBase>)null));
    }

    [Fact]
    public void ReferenceTracker_Unlink_ForgetsTheItemInBothRoles()
    {
        var tracker = ReferenceTracker.Instance;
        var a = new Node();
        var b = new Node();
        var c = new Node();
        tracker.AddReference(a, b);
        tracker.AddReference(b, c);

        tracker.Unlink(b);

        Assert.Empty(tracker.FindReferencedBy(a, (ReferenceFilter<ContextBase, Node>)null));
        Assert.Empty(tracker.FindReferencedBy(c, (ReferenceFilter<Node, ContextBase>)null));
    }

    private static LiteralExpression Int(long value) => new LiteralExpression(new IntegerLiteral(value, false, false));

    /// <summary>A Cx enum unit "Demo.Model.Color" (no usings), as the grammar would build it.</summary>
    internal static CodeUnit EnumUnit(params long[] values)
    {
        return EnumUnit(RenderFlags.None, values.Select(value => "Item" + value).ToArray(), values);
    }

    internal static CodeUnit EnumUnit(RenderFlags modifiers, string[] names, long[] values)
    {
        var items = new ArrayList<ParameterSymbol>(4);
        for (int i = 0; i < names.Length; i++)
            items.Add(new ParameterSymbol(new MethodName(names[i]), Int(values[i]), null));
        var declaration = new ParameterList(modifiers, new MethodName("Color"), null, new ArrayList<AttributeSymbol>(1), items);
        return new CodeUnit(null, new QualifiedName(false, "Demo", "Model"), declaration);
    }

    /// <summary>A Cx class unit "namespace ns { public class name : bases }" without members.</summary>
    internal static CodeUnit ClassUnit(string ns, string name, params string[] bases)
    {
        var baseTypes = new ArrayList<ValueTypeNode>(2);
        foreach (string baseName in bases)
        {
            string[] parts = baseName.Split('.');
            baseTypes.Add(new ValueTypeNode(new QualifiedName(false, parts[0], parts[1])));
        }
        var declaration = new ClassSymbol(RenderFlags.Public, 0, new MethodName(name), null, new ArrayList<AttributeSymbol>(1), new ArrayList<TypeParameterConstraint>(1), baseTypes, new ArrayList<MemberGroup>(1));
        return new CodeUnit(null, new QualifiedName(ns), declaration);
    }

    /// <summary>System.object, Demo.Base and Demo.Derived : Demo.Base, each from its own file.</summary>
    internal static CoreTypeRegistry ClassRegistry()
    {
        var registry = new CoreTypeRegistry();
        registry.Entries.Add(ErrorFactory2.ConvertNamespace(ClassUnit("System", "object"), FilePath.Parse("/src/object.cs")));
        registry.Entries.Add(ErrorFactory2.ConvertNamespace(ClassUnit("Demo", "Base"), FilePath.Parse("/src/Base.cs")));
        registry.Entries.Add(ErrorFactory2.ConvertNamespace(ClassUnit("Demo", "Derived", "Demo.Base"), FilePath.Parse("/src/Derived.cs")));
        return registry;
    }

    [Fact]
    public void Declarations_ResolveBaseTypesByFullNameAcrossFiles()
    {
        CoreTypeRegistry registry = ClassRegistry();
        DeclarationBase declared = registry.Resolve((Context)"Demo.Base", true);
        DeclarationBase derived = registry.Resolve((Context)"::Demo.Derived", true);

        Assert.Equal("Base", declared.Name.Target);
        Assert.Same(declared, derived.Properties[0]);
        Assert.Same(registry.Resolve(WellKnownNames.ObjectName, true), Assert.Single(declared.Properties));
        Assert.True(registry.ContainsType("Demo", "Derived"));
        Assert.False(registry.ContainsType("Demo", "Missing"));
        Assert.Null(registry.Resolve((Context)"Demo", false));

        // Registering a declaration drops the cached list, so the new type shows up in it.
        Assert.Equal(3, registry.InstanceMembers.Length);
        HeaderNode added = ErrorFactory2.ConvertNamespace(ClassUnit("Demo", "Added"), FilePath.Parse("/src/Added.cs"));
        registry.Entries.Add(added);
        registry.Register(added.Modifiers.Target.Items[0]);
        Assert.Contains(added.Modifiers.Target.Items[0], registry.InstanceMembers);
    }

    [Fact]
    public void Parsing_NeedsTheLicenceKeyForTheGrammar()
    {
        // The C# grammar text is a hidden string that only a licence key unlocks.
        Assert.ThrowsAny<TinmanException>(() => CodeUnit.LoadFile("namespace A { public class B { } }"));
        Assert.ThrowsAny<TinmanException>(() => Statement.Create("return 1;"));
        Assert.ThrowsAny<TinmanException>(() => Expression.Parse("1 + 2"));
        // The predefined types parse their own names, so they fail to initialize as well.
        Assert.Throws<TypeInitializationException>(() => PredefinedType.FromKeyword("int"));
    }

    [Fact]
    public void ConvertNamespace_TurnsACodeUnitIntoAHeaderWithItsDeclaration()
    {
        CodeUnit unit = EnumUnit(1, 3);
        HeaderNode header = ErrorFactory2.ConvertNamespace(unit, FilePath.Parse("/src/Color.cs"));

        Assert.Equal("Demo.Model.Color", unit.FullName.ToString());
        Assert.Contains("enum Color", unit.ToString());
        Assert.Equal("Demo.Model", header.Modifiers.Target.Names.Target.ToString());
        Assert.Empty(header.Parameters);
        var declaration = Assert.IsType<OverloadSet2>(Assert.Single(header.Modifiers.Target.Items));
        Assert.EndsWith("Demo.Model.Color", declaration.FullName.ToString());
        Assert.Equal(new[] { 1, 3 }, declaration.Overloads.Select(item => item.IntValue.Value));
    }

    [Fact]
    public void Emit_WritesStatementsAndParenthesizesLooserOperands()
    {
        var sum = new BinaryExpression(Int(1), Level.Add, Int(2));
        Assert.Equal("return (1 + 2) * 3;", new ReturnStatement(new BinaryExpression(sum, Level.Multiply, Int(3))).ToSourceCode().Trim());
        Assert.Equal("return 3 * 1 + 2;", new ReturnStatement(new BinaryExpression(new BinaryExpression(Int(3), Level.Multiply, Int(1)), Level.Add, Int(2))).ToSourceCode().Trim());
        Assert.Equal("return;", new ReturnStatement().ToSourceCode().Trim());
        var nested = new ConditionalExpression(new ConditionalExpression(Int(1), Int(2), Int(3)), Int(4), Int(5));
        Assert.Equal("return (1 ? 2 : 3) ? 4 : 5;", new ReturnStatement(nested).ToSourceCode().Trim());
        Assert.Equal("return 1 ? 2 : 3 ? 4 : 5;", new ReturnStatement(new ConditionalExpression(Int(1), Int(2), new ConditionalExpression(Int(3), Int(4), Int(5)))).ToSourceCode().Trim());
    }

    [Fact]
    public void Emit_WritesNestedControlStatementsWithBlocks()
    {
        var condition = new BinaryExpression(Int(1), Level.Less, Int(2));
        var body = new Block(ArrayUtil2<Statement>.Wrap(new ReturnStatement(Int(1))));
        var statement = new IfStatement(condition, body, new ThrowStatement(Int(0)));

        string text = new WhileStatement(statement, new BinaryExpression(Int(0), Level.NotEqual, Int(1))).ToSourceCode();

        Assert.Equal(new[] { "while (0 != 1)", "if (1 < 2)", "{", "return 1;", "}", "else", "throw 0;" },
            text.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0));
    }

    [Fact]
    public void QualifiedName_AppendsComparesAndMatchesPrefixes()
    {
        var ab = new QualifiedName(false, "A", "B");
        QualifiedName abc = ab.AppendPart(new MethodName("C"));

        Assert.Equal("A.B.C", abc.ToString());
        Assert.Equal(ab, abc.Qualifier);
        Assert.True(abc.StartsWith(ab));
        Assert.False(ab.StartsWith(abc));
        Assert.False(abc.StartsWith(ab.WithGlobal()));
        Assert.True(ab.CompareTo(abc) < 0);
        Assert.True(QualifiedName.Empty.AppendPart(new MethodName("C")).IsUnknown);
    }

    [Fact]
    public void Contracts_EmitComparisonsAndIntervals()
    {
        Assert.Equal(">=0", new ContractCompare(new ContractLiteral(0), true, true).ToSourceCode().Trim());
        Assert.Equal("<5", new ContractCompare(new ContractLiteral(5), false, false).ToSourceCode().Trim());
        Assert.Equal("0..9", new ContractInterval(new ContractLiteral(0), new ContractLiteral(9)).ToSourceCode().Trim());
    }

    [Fact]
    public void SourceCondition_SettlesOnClosedPlatformBlocksOnly()
    {
        Assert.True(SourceCondition.EvaluateCondition("  "));
        Assert.True(SourceCondition.EvaluateCondition("// TODO: later"));
        Assert.True(SourceCondition.EvaluateCondition("#if defined(CODEX_PLATFORM_WINDOWS)\n#endif"));
        Assert.False(SourceCondition.EvaluateCondition("#if DEBUG\n#endif"));
    }

    private static FilterRule Rule(string name, string pattern, int priority)
    {
        var rule = new FilterRule();
        if (name != null)
            rule.Name.Target = name;
        if (pattern != null)
            rule.Pattern.Target = FilePath.Parse(pattern);
        rule.Counter.StoredValue = priority;
        return rule;
    }

    [Fact]
    public void FilterRules_ExcludeWinsTiesAndAHigherIncludeOverrulesIt()
    {
        var filter = new FilterRuleNode();
        filter.Excludes.Add(Rule("Gen*.cs", null, 0));
        filter.Includes.Add(Rule(null, "*.cs", 0));

        Assert.Equal(FilterResult.Include, filter.Evaluate(FilePath.Parse("Model.cs")));
        Assert.Equal(FilterResult.Exclude, filter.Evaluate(FilePath.Parse("Generated.cs")));
        Assert.Equal(FilterResult.Exclude, filter.Evaluate(FilePath.Parse("notes.txt")));

        filter.Includes.Add(Rule("Generated.cs", null, 1));
        Assert.Equal(FilterResult.Include, filter.Evaluate(FilePath.Parse("Generated.cs")));
    }

    [Fact]
    public void OperatorFilter_MatchesDiagnosticsByMessageAndNode()
    {
        var ignore = new OperatorFilterNode();
        ignore.LeftValue.Target = "ordinal";
        ignore.LeftOperator.StoredValue = OperatorFilterNode.Operator.Contain;
        var warning = new Diagnostic(null, DiagnosticSeverity.Warning, "Missing default enum item with ordinal value 0!", null);

        Assert.True(ignore.Matches(warning));
        Assert.False(ignore.Matches(new Diagnostic(null, DiagnosticSeverity.Warning, "Type has no documentation.", null)));
        Assert.False(ignore.Matches(new Diagnostic(null, DiagnosticSeverity.None, warning.Description, null)));
        ignore.RightValue.Target = "::Demo";
        ignore.RightOperator.StoredValue = OperatorFilterNode.Operator.Prefix;
        Assert.False(ignore.Matches(warning));
    }

    [Fact]
    public void Workspace_SavesAndLoadsItsModelAsAPsiFile()
    {
        DirectoryInfo folder = Directory.CreateTempSubdirectory();
        try
        {
            var registry = new CoreTypeRegistry();
            registry.Entries.Add(ErrorFactory2.ConvertNamespace(EnumUnit(0, 2), FilePath.Parse("/src/Color.cs")));
            var workspace = new Workspace();
            workspace.FilePath.Target = FilePath.Parse(Path.Combine(folder.FullName, "demo.psi"));
            workspace.Description.Target = "Demo model";
            workspace.Options.Target = registry;
            workspace.Save(true);

            Workspace loaded = Workspace.Load(FilePath.Parse(Path.Combine(folder.FullName, "demo.psi")), false);
            Assert.Equal("Demo model", loaded.Description.Target);
            HeaderNode header = Assert.Single(loaded.Options.Target.Entries);
            Assert.Equal("/src/Color.cs", header.Signature.Target.ToString());
            var declaration = Assert.IsType<OverloadSet2>(Assert.Single(header.Modifiers.Target.Items));
            Assert.Equal(new[] { 0, 2 }, declaration.Overloads.Select(item => item.IntValue.Value));

            FilePath api = FilePath.Parse(Path.Combine(folder.FullName, "demo.api"));
            Assert.Contains("cannot load API", Assert.ThrowsAny<Exception>(() => Workspace.Load(api, false)).ToString());
            Assert.Equal("Demo model", Workspace.Load(api, true).Description.Target);
            File.WriteAllText(Path.Combine(folder.FullName, "bad.psi"), "not a model");
            Assert.Contains("not a PSI file", Assert.ThrowsAny<Exception>(() => Workspace.Load(FilePath.Parse(Path.Combine(folder.FullName, "bad.psi")), false)).ToString());
        }
        finally
        {
            folder.Delete(true);
        }
    }

    [Fact]
    public void ProjectFile_LoadsProjectsFiltersAndIgnoreRules()
    {
        DirectoryInfo folder = Directory.CreateTempSubdirectory();
        try
        {
            string path = Path.Combine(folder.FullName, "demo.xml");
            File.WriteAllText(path, @"<codex format=""1"">
  <global><ignore message=""Type has no documentation."" node=""::Demo.Model""/></global>
  <project name=""Demo"" tag=""demo"" psi=""demo.psi"">
    <project-id guid=""0f8fad5b-d9cb-469f-a165-70867728950e"" major=""2""/>
    <input default=""Exclude""><include><filter prefix=""*.cs""/></include></input>
  </project>
</codex>");
            var file = new ProjectFile();
            file.LoadFile(FilePath.Parse(path));

            Workspace project = Assert.Single(file.Projects);
            Assert.Equal("Demo", project.Owner.Target);
            Assert.Equal(2, project.ProjectId.Target.Version.Target.Major.StoredValue);
            Assert.Equal(FilterResult.Include, project.MainProject.Target.Evaluate(FilePath.Parse("Color.cs")));
            Assert.Equal(FilterResult.Exclude, project.MainProject.Target.Evaluate(FilePath.Parse("notes.txt")));

            var documented = new Diagnostic(null, DiagnosticSeverity.Suggestion, "Type has no documentation.", null);
            Assert.False(file.IsIgnored(documented));
            var registry = new CoreTypeRegistry();
            registry.Entries.Add(ErrorFactory2.ConvertNamespace(EnumUnit(RenderFlags.Public, new[] { "None" }, new long[] { 0 }), FilePath.Parse("/src/Color.cs")));
            var diagnostics = new DiagnosticCollector();
            ExceptionDocumentationRules.Instance.Analyze(registry, diagnostics);
            Assert.True(file.IsIgnored(Assert.Single(diagnostics.AllResults)));
        }
        finally
        {
            folder.Delete(true);
        }
    }

    [Fact]
    public void Calls_ResolveToTheOverloadWithTheMostDerivedParameters()
    {
        ExpressionStatement exact = CxModel.Call(CxModel.Ref("Put"), CxModel.Ref("f"));
        ExpressionStatement loose = CxModel.Call(CxModel.Ref("Put"), CxModel.Ref("o"));
        ExpressionStatement none = CxModel.Call(CxModel.Ref("Put"), CxModel.Ref("o"), CxModel.Ref("o"));
        CoreTypeRegistry registry = CxModel.Registry(CxModel.Class("Demo", RenderFlags.Public, 0, "Foo", null,
            CxModel.Method(RenderFlags.Public, "void", "Put", new[] { CxModel.Param("object", "item") }),
            CxModel.Method(RenderFlags.Public, "void", "Put", new[] { CxModel.Param("Foo", "item") }),
            CxModel.Method(RenderFlags.Public, "void", "Use", new[] { CxModel.Param("Foo", "f"), CxModel.Param("object", "o") }, exact, loose, none)));

        var calls = new System.Collections.Generic.List<MemberGroup2>();
        ObjectTreeUtil.Traverse<MemberGroup2>(registry, false, calls.Add);
        Assert.Equal(3, calls.Count);
        string ParameterType(MemberGroup2 call) => ((ClassSymbol3)call.Scope5.OptionalItem)?.MemberSet[0].Type.Target.Declaration.FullName.ToString();
        Assert.EndsWith("Demo.Foo", ParameterType(calls[0]));
        Assert.EndsWith("System.object", ParameterType(calls[1]));
        Assert.Null(calls[2].Scope5.OptionalItem);
    }

    [Fact]
    public void SymbolLookup_ResolvesLocalsMembersAndTypesFromAMethodBody()
    {
        NamedCallExpression early = CxModel.Ref("count");
        NamedCallExpression late = CxModel.Ref("count");
        ExpressionStatement call = CxModel.Call(CxModel.Ref("Put"), CxModel.Ref("count"));
        var local = new VariableStatement(new ConstantSymbol(new MethodName("count"), CxModel.Type("Foo")));
        OverloadCandidate exact = CxModel.Method(RenderFlags.Public, "void", "Put", new[] { CxModel.Param("Foo", "item") });
        CodeUnit unit = CxModel.Class("Demo", RenderFlags.Public, 0, "Foo", null,
            CxModel.Field(RenderFlags.None, "int", "count"),
            CxModel.Method(RenderFlags.Public, "void", "Put", new[] { CxModel.Param("object", "item") }),
            exact,
            CxModel.Method(RenderFlags.Public, "void", "Use", new ParameterInfo[0], new ExpressionStatement(early), local, new ExpressionStatement(late), call));

        // A local hides the field only after its declaration; the call takes the overload whose parameter type matches exactly.
        Assert.IsType<StructField>(SymbolLookup.LookupInScope(new MethodName("count"), null, early));
        Assert.IsType<ConstantSymbol>(SymbolLookup.LookupInScope(new MethodName("count"), null, late));
        Assert.IsType<OverloadSet>(SymbolLookup.LookupInScope(new MethodName("Put"), null, late));
        Assert.True(call.Expression.Pure);
        Assert.Same(exact, call.Expression.Node);
        Assert.Same(unit.Declaration, SymbolLookup.LookupQualifiedName(CxModel.Name("Demo.Foo"), late, false, false));
        Assert.Same(unit.Declaration, SymbolLookup.LookupQualifiedName(CxModel.Name("Foo"), late, false, false));
        Assert.Null(SymbolLookup.LookupQualifiedName(CxModel.Name("Demo.Bar"), late, false, false));
    }

    [Fact]
    public void SelectBestOverload_IsAmbiguousWhenTwoMatchesCannotBeOrdered()
    {
        ExpressionStatement call = CxModel.Call(CxModel.Ref("Put"), CxModel.Ref("f"));
        ParameterInfo optional = new ParameterInfo(new ConstantSymbol(new MethodName("more"), CxModel.Type("Foo"), Int(0)), 1, false, new ArrayList<AttributeSymbol>(1));
        CxModel.Class("Demo", RenderFlags.Public, 0, "Foo", null,
            CxModel.Method(RenderFlags.Public, "void", "Put", new[] { CxModel.Param("Foo", "item") }),
            CxModel.Method(RenderFlags.Public, "void", "Put", new[] { CxModel.Param("Foo", "item"), optional }),
            CxModel.Method(RenderFlags.Public, "void", "Use", new ParameterInfo[0], new VariableStatement(new ConstantSymbol(new MethodName("f"), CxModel.Type("Foo"))), call));

        var invocation = (InvocationExpression)call.Expression;
        Assert.False(invocation.Pure);
        Assert.Equal(-1, SymbolLookup.SelectBestOverload((OverloadSet)invocation.Target.Node, invocation.Arguments));
    }

    [Fact]
    public void MemberAccess_ResolvesAnEnumItemAndEmitsQualifiedNames()
    {
        var access = new MemberAccessExpression(CxModel.Ref("Color"), CxModel.Ref("Red"));
        var items = new ArrayList<ParameterSymbol>(2);
        items.Add(new ParameterSymbol(new MethodName("Red"), Int(1), null));
        items.Add(new ParameterSymbol(new MethodName("Crimson"), access, null));
        new CodeUnit(null, CxModel.Name("Demo"), new ParameterList(RenderFlags.Public, new MethodName("Color"), null, new ArrayList<AttributeSymbol>(1), items));

        Assert.True(access.Pure);
        Assert.Same(items[0], access.Node);
        Assert.Equal("Color.Red", access.ToSourceCode().Trim());
        Assert.Equal("List<Foo>", new NamedCallExpression(new MethodName("List"), ArrayUtil2<TypeSymbol>.Wrap(CxModel.Type("Foo"))).ToSourceCode().Trim());
    }

    [Fact]
    public void MethodName_OperatorNamesReadBackAsTheirOperator()
    {
        foreach (CxOperator op in Enum.GetValues<CxOperator>().Skip(1))
            Assert.Equal(op, MethodName.FromOperator(op).OperatorKind);
        Assert.Equal("operator <<", MethodName.FromOperator(CxOperator.ShiftLeft).ToString());
        Assert.True(MethodName.FromOperator(CxOperator.None).IsNull);
        Assert.Equal(CxOperator.None, new MethodName("operator").OperatorKind);
    }

    [Fact]
    public void NamespaceNode_HoldsChildNamespacesAndTypesOnce()
    {
        var root = new NamespaceNode(QualifiedName.Empty);
        NamespaceNode demo = root.AddNamespace(new MethodName("Demo"));
        CodeUnit unit = CxModel.Class("Demo", "Foo");
        demo.AddType(unit);

        Assert.Same(demo, root.AddNamespace(new MethodName("Demo")));
        Assert.Equal("Demo", demo.Name.ToString());
        Assert.Same(demo, unit.Parent);
        Assert.Same(unit, Assert.Single(demo.Types.SecondValues));
        var group = new NamespaceGroup(demo.Name);
        group.AddMember(demo);
        Assert.Same(demo, Assert.Single(group.Members));
    }

    [Fact]
    public void OwnerScope_Evaluate_FindsAReferenceToTheFieldInAnExpression()
    {
        CoreTypeRegistry registry = CxModel.Registry(CxModel.Class("Demo", RenderFlags.Public, 0, "Foo", null,
            CxModel.Field(RenderFlags.None, "int", "count"),
            CxModel.Method(RenderFlags.Public, "int", "Get", new ParameterInfo[0], new ExpressionStatement(CxModel.Ref("count"))),
            CxModel.Method(RenderFlags.Public, "int", "Sum", new ParameterInfo[0], new ReturnStatement(new BinaryExpression(CxModel.Ref("count"), Level.Add, CxModel.Ref("count"))))));
        var fields = new System.Collections.Generic.List<OwnerScope>();
        ObjectTreeUtil.Traverse<OwnerScope>(registry, false, fields.Add);
        var methods = new System.Collections.Generic.List<ClassSymbol3>();
        ObjectTreeUtil.Traverse<ClassSymbol3>(registry, false, methods.Add);
        OwnerScope count = Assert.Single(fields);

        Assert.Equal(OwnerReferenceKind.Self, count.Evaluate(((ReferenceNode2)methods[0].Attributes2.Target.Children.Single()).TargetRef.Target));
        Assert.Equal(OwnerReferenceKind.None, count.Evaluate(methods[1].Attributes2.Target));
        Assert.Equal(OwnerReferenceKind.None, count.Evaluate(null));
    }

    [Fact]
    public void ResolveProjects_OrdersAProjectAfterTheProjectItDependsOn()
    {
        string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "p.xml");
        File.WriteAllText(path, "<codex><project name=\"B\" tag=\"b\" psi=\"b.psi\"><project-id guid=\"0f8fad5b-d9cb-469f-a165-70867728950e\"/>"
            + "<dependency guid=\"3f2a6c1e-8b4d-4e57-9a0c-5d7e1b2f4a68\" major=\"1\" minor=\"0\"/><input default=\"Include\"/></project>"
            + "<project name=\"A\" tag=\"a\" psi=\"a.psi\"><project-id guid=\"3f2a6c1e-8b4d-4e57-9a0c-5d7e1b2f4a68\"/><input default=\"Include\"/></project></codex>");
        var file = new ProjectFile();
        file.LoadFile(FilePath.Parse(path));

        Assert.Equal(new[] { "A", "B" }, file.ResolveProjects().Select(project => project.Owner.Target));
        Directory.Delete(Path.GetDirectoryName(path), true);
    }

    [Fact]
    public void Workspace_KeepsAStructsKindNameAndMembersThroughThePsiFile()
    {
        string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "shop.psi");
        var workspace = new Workspace();
        workspace.FilePath.Target = FilePath.Parse(path);
        workspace.Options.Target = CxModel.Registry(CxModel.Class("Shop", RenderFlags.Public, -1, "Item", null, CxModel.Field(RenderFlags.Public, "object", "count")));
        workspace.Save(true);

        DeclarationBase item = Workspace.Load(FilePath.Parse(path), false).Options.Target.Resolve((Context)"Shop.Item", true);

        Assert.Equal(SymbolKind.Struct, item.TypeKind);
        Assert.Equal("count", ((OwnerScope)Assert.Single(item.FindMethods())).Name.Target);
        Directory.Delete(Path.GetDirectoryName(path), true);
    }

    [Fact]
    public void ConvertNamespace_TakesComparisonsShiftsAndXorAsTheParserNamesThem()
    {
        Level[] operators = { Level.Less, Level.GreaterEqual, Level.ShiftRight, Level.LogicalXOr };
        CoreTypeRegistry registry = CxModel.Registry(CxModel.Class("Demo", RenderFlags.Public, 0, "Foo", null,
            CxModel.Method(RenderFlags.Public, "void", "Use", new[] { CxModel.Param("Foo", "a") },
                operators.Select(op => (Statement)new ExpressionStatement(new BinaryExpression(CxModel.Ref("a"), op, CxModel.Ref("a")))).ToArray())));

        var converted = new System.Collections.Generic.List<BinaryExpression2>();
        ObjectTreeUtil.Traverse<BinaryExpression2>(registry, false, converted.Add);
        Assert.Equal(new[] { BinaryOperator.LessThan, BinaryOperator.GreaterThanOrEqual, BinaryOperator.RightShift, BinaryOperator.ExclusiveOr },
            converted.Select(binary => binary.Operator.Value));
    }

    [Fact]
    public void UnaryOperators_AsTheParserNamesThem_EmitAndConvert()
    {
        Priority[] operators = { Priority.Minus, Priority.Negation, Priority.Invert, Priority.IncrementPost };

        Assert.Equal(new[] { "-a", "!a", "~a", "a++" }, operators.Select(op => new UnaryExpression(CxModel.Ref("a"), op).ToSourceCode().Trim()));
        var converted = (ReferenceNode2)ErrorFactory2.ConvertStatement(new ExpressionStatement(new UnaryExpression(CxModel.Ref("a"), Priority.Minus)));
        Assert.Equal(UnaryOperator.Negate, ((PropertyAccessor)converted.TargetRef.Target).AccessorKind.Value);
    }

    /// <summary>A session on the units and System's Void, Int32, Double and Boolean, converted as ParseSources converts them.</summary>
    private static ProjectBuilder Parsed(params CodeUnit[] units)
        => AnalysisTests.Session(units.Concat(new[] { "Void", "Int32", "Double", "Boolean" }.Select(name => CxModel.Class("System", RenderFlags.Public, -1, name, null))).ToArray());

    /// <summary>Puts <paramref name="node"/> where the model has the name <paramref name="placeholder"/> (literals need the licensed grammar).</summary>
    private static void Replace(ProjectBuilder session, string placeholder, CallableSymbol node)
    {
        TypeArgument name = CxModel.All<TypeArgument>(session.Project.Options.Target).First(argument => (string)argument.Argument.Target == placeholder);
        ((PersistableObject)name.Container).ReplaceChild(name, node);
    }

    /// <summary>
    /// Runs the last ParseSources steps, after making the names void, int, double and bool the built-in types (as the
    /// licensed parser does) and naming each member group.
    /// </summary>
    private static CoreTypeRegistry Finish(ProjectBuilder session)
    {
        CoreTypeRegistry registry = session.Project.Options.Target;
        CxModel.UseKeywordTypes(registry);
        foreach (AttributeSection section in CxModel.All<AttributeSection>(registry))
            section.Name.Target = "Members";
        registry.ResetState();
        registry.ApplyDefaults();
        return registry;
    }

    private static string[] Errors(ProjectBuilder session)
    {
        Finish(session);
        return session.Validate(false).AllResults.Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.Description).ToArray();
    }

    /// <summary>A session as <see cref="Parsed"/> makes it, on a project that generates for <paramref name="targets"/> into <paramref name="dir"/>.</summary>
    private static ProjectBuilder Parsed(string targets, out string dir, params CodeUnit[] units)
    {
        dir = GeneratorTests.LoadProject(targets, out ProjectFile file, out Workspace workspace);
        workspace.Options.Target = Parsed(units).Project.Options.Target;
        return new NamingWordLists(file).CreateSession(workspace);
    }

    [Fact]
    public void Calls_ResolveOnLiteralAndThisArguments()
    {
        ProjectBuilder session = Parsed(CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null, CxModel.Field(RenderFlags.None, "int", "c0"),
            CxModel.Method(RenderFlags.Public, "void", "Take", new[] { CxModel.Param("double", "d"), CxModel.Param("int", "i") }),
            CxModel.Method(RenderFlags.Public, "void", "Use", new ParameterInfo[0], CxModel.Call(CxModel.Ref("Take"), CxModel.Ref("real"), CxModel.Ref("seven")),
                CxModel.Call(CxModel.Ref("Take"), CxModel.Ref("real2"), new MemberAccessExpression(CxModel.Ref("self"), CxModel.Ref("c0"))))));
        Replace(session, "real", new ReferenceLeaf { target = { Target = new RealLiteralNode { IsDouble = { Value = true } } } });
        Replace(session, "real2", new ReferenceLeaf { target = { Target = new RealLiteralNode { IsDouble = { Value = true } } } });
        Replace(session, "seven", new ReferenceLeaf { target = { Target = new ModifierNode() } });
        Replace(session, "self", new ThisExpression());

        Assert.Equal(new[] { true, true }, CxModel.All<MemberGroup2>(Finish(session)).Select(call => call.Scope5.OptionalItem != null));
    }

    [Fact]
    public void Calls_ResolveOnAnArrayElementAndOnAConditional()
    {
        var array = new ParameterInfo(new ConstantSymbol(new MethodName("cs"), new ArrayType(CxModel.Type("Calc"), 1)), 1, false, new ArrayList<AttributeSymbol>(1));
        ProjectBuilder session = Parsed(CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null,
            CxModel.Method(RenderFlags.Public, "void", "Run", new ParameterInfo[0]),
            CxModel.Method(RenderFlags.Public, "void", "Use", new[] { array, CxModel.Param("int", "i"), CxModel.Param("bool", "flag"), CxModel.Param("Calc", "c"), CxModel.Param("object", "o") },
                CxModel.Call(new MemberAccessExpression(new IndexExpression(CxModel.Ref("cs"), CxModel.Ref("i")), CxModel.Ref("Run"))),
                CxModel.Call(new MemberAccessExpression(new ConditionalExpression(CxModel.Ref("flag"), CxModel.Ref("c"), CxModel.Ref("o")), CxModel.Ref("Run"))))));

        Assert.Equal(new[] { true, true }, CxModel.All<MemberGroup2>(Finish(session)).Select(call => call.Scope5.OptionalItem != null));
    }

    [Fact]
    public void Validate_ResolvesACallWithANullArgument()
    {
        ProjectBuilder session = Parsed(CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null,
            CxModel.Method(RenderFlags.Public, "void", "TakeN", new[] { CxModel.Param("Calc", "c") }),
            CxModel.Method(RenderFlags.Public, "void", "Use", new ParameterInfo[0], CxModel.Call(CxModel.Ref("TakeN"), CxModel.Ref("nil")))));
        Replace(session, "nil", CxStatements.Null());

        Assert.Empty(Errors(session));
    }

    [Fact]
    public void Validate_ResolvesACallOnAConditionalWhoseTrueBranchIsNull()
    {
        ProjectBuilder session = Parsed(CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null,
            CxModel.Method(RenderFlags.Public, "void", "Run", new ParameterInfo[0]),
            CxModel.Method(RenderFlags.Public, "void", "Use", new[] { CxModel.Param("bool", "flag"), CxModel.Param("Calc", "c") },
                CxModel.Call(new MemberAccessExpression(new ConditionalExpression(CxModel.Ref("flag"), CxModel.Ref("nil"), CxModel.Ref("c")), CxModel.Ref("Run"))))));
        Replace(session, "nil", CxStatements.Null());

        Assert.Empty(Errors(session));
    }

    [Fact]
    public void Validate_TakesReturningAndAssigningFieldsThroughThis()
    {
        Expression Own(string field) => new MemberAccessExpression(CxModel.Ref("self"), CxModel.Ref(field));
        ProjectBuilder session = Parsed(CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null, CxModel.Field(RenderFlags.None, "Calc", "c0"), CxModel.Field(RenderFlags.None, "int", "count"),
            CxModel.Method(RenderFlags.Public, "Calc", "Get", new ParameterInfo[0], new ReturnStatement(Own("c0"))),
            CxModel.Method(RenderFlags.Public, "void", "Set", new[] { CxModel.Param("Calc", "c"), CxModel.Param("int", "n") }, CxStatements.Assign(Own("count"), CxModel.Ref("n")), CxStatements.Assign(Own("c0"), CxModel.Ref("c")))));
        for (int i = 0; i < 3; i++)
            Replace(session, "self", new ThisExpression());

        Assert.Empty(Errors(session));
    }

    /// <summary>"namespace System { public class Array&lt;T&gt; { } }", the declaration of every array type.</summary>
    private static CodeUnit SystemArray()
    {
        var typeParameters = new ArrayList<TypeParameterConstraint>(1);
        typeParameters.Add(new TypeParameterConstraint(new MethodName("T"), 0, false, false, false, null));
        return new CodeUnit(null, CxModel.Name("System"), new ClassSymbol(RenderFlags.Public, 0, new MethodName("Array"), null, new ArrayList<AttributeSymbol>(1), typeParameters, new ArrayList<ValueTypeNode>(1), new ArrayList<MemberGroup>(1)), null);
    }

    [Fact]
    public void Validate_TakesAnArrayParameter()
    {
        var array = new ParameterInfo(new ConstantSymbol(new MethodName("cs"), new ArrayType(CxModel.Type("Calc"), 1)), 1, false, new ArrayList<AttributeSymbol>(1));

        Assert.Empty(Errors(Parsed(SystemArray(), CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null, CxModel.Method(RenderFlags.Public, "void", "Use", new[] { array })))));
    }

    [Fact]
    public void Validate_TakesNewInAnInitializerAReturnAndAThrowAsUsed()
    {
        ProjectBuilder session = Parsed(SystemArray(), CxModel.Class("System", "Exception"), CxModel.Class("System", "OutOfMemoryException"), CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null,
            CxModel.Method(RenderFlags.Public, "Calc", "Make", new[] { CxModel.Param("int", "n") }, CxStatements.Local(CxModel.Type("Calc"), "made", CxStatements.New(CxModel.Type("Calc"))),
                CxStatements.Local(CxStatements.ArrayOf(CxStatements.Int), "five", CxStatements.NewArray(CxStatements.Int, CxModel.Ref("n"))), new ReturnStatement(CxStatements.New(CxModel.Type("Calc")))),
            CxModel.Method(RenderFlags.Public, "void", "Fail", new ParameterInfo[0], CxStatements.Throw(CxStatements.New(CxModel.Type("Exception"))))));
        Finish(session);

        Assert.DoesNotContain("Result of new() must be stored in a variable!", session.Validate(false).AllResults.Select(d => d.Description));
    }

    [Fact]
    public void Validate_TakesAnEmptyReturnADefaultLabelARethrowAndATryWithoutCatchOrFinally()
    {
        var cases = ArrayUtil2<SwitchCase>.Wrap(new SwitchCase(CxModel.Ref("i"), ArrayUtil2<Statement>.Wrap(new ReturnStatement())), new SwitchCase(null, ArrayUtil2<Statement>.Wrap(new ReturnStatement())));
        var caught = new ConstantSymbol(new MethodName("e"), CxModel.Type("Exception"));
        ProjectBuilder session = Parsed(CxModel.Class("System", "Exception"), CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null,
            CxModel.Method(RenderFlags.Public, "void", "Use", new[] { CxModel.Param("int", "i") }, new SwitchStatement(CxModel.Ref("i"), cases),
                new TryStatement(CxModel.Body(), caught, CxModel.Body(new ThrowStatement()), null), new TryStatement(CxModel.Body(), null, null, CxModel.Body()))));

        Assert.Empty(Errors(session));
    }

    [Fact]
    public void Validate_TakesVoidMethodsAndConstructors()
    {
        ProjectBuilder session = Parsed(CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null, CxModel.Method(RenderFlags.Public, "void", "Run", new ParameterInfo[0])));
        CxModel.Constructor(session.Project.Options.Target, "Demo.Calc", Modifiers.Public);

        Assert.Empty(Errors(session));
    }

    [Fact]
    public void Validate_TakesAnIfWithoutElseInADebugBlockAndInAnAssertion()
    {
        IfStatement Check() => new IfStatement(new BinaryExpression(CxModel.Ref("x"), Level.Equal, CxModel.Ref("c0")), new ThrowStatement(CxModel.Ref("err")));
        ParameterInfo[] parameters = { CxModel.Param("Calc", "x"), CxModel.Param("Exception", "err") };
        ProjectBuilder session = Parsed(CxModel.Class("System", "Exception"), CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null, CxModel.Field(RenderFlags.None, "Calc", "c0"),
            CxModel.Method(RenderFlags.Public, "void", "Use", parameters, new DebugBlock(ArrayUtil2<Statement>.Wrap(Check()))),
            CxModel.Method(RenderFlags.Public, "void", "AssertSame", parameters, Check())));

        Assert.Empty(Errors(session));
    }

    [Fact]
    public void Validate_GivesASetterItsValueParameter()
    {
        var next = new PropertySymbol(RenderFlags.Public, CxModel.Type("Box"), new MethodName("Next"), null, new ArrayList<AttributeSymbol>(1), 0, CxModel.Body(new ReturnStatement(CxModel.Ref("next"))),
            CxModel.Body(new ExpressionStatement(new BinaryExpression(CxModel.Ref("next"), Level.Assign, CxModel.Ref("value")))), null);

        Assert.Empty(Errors(Parsed(CxModel.Class("Demo", RenderFlags.Public, 0, "Box", null, CxModel.Field(RenderFlags.Private, "Box", "next"), next))));
    }

    [Fact]
    public void ConvertStatement_TakesTypeArgumentsOnACalledName()
    {
        NamedCallExpression Make() => new NamedCallExpression(new MethodName("Make"), ArrayUtil2<TypeSymbol>.Wrap(CxModel.Type("Calc")));

        foreach (Expression target in new Expression[] { Make(), new MemberAccessExpression(CxModel.Ref("c"), Make()) })
            Assert.IsType<MemberGroup2>(((ReferenceNode2)ErrorFactory2.ConvertStatement(new ExpressionStatement(new InvocationExpression(target, ArrayUtil2<Argument>.Wrap())))).TargetRef.Target);
    }

    [Fact]
    public void TypeParameters_ResolveAndAGenericTypeQualifiesAStaticCall()
    {
        ArrayList<TypeParameterConstraint> T()
        {
            var list = new ArrayList<TypeParameterConstraint>(1);
            list.Add(new TypeParameterConstraint(new MethodName("T"), 0, false, false, false, null));
            return list;
        }
        var members = ArrayUtil2<MemberEntry>.Wrap(CxModel.Field(RenderFlags.Private, "T", "item"), CxModel.Method(RenderFlags.Public | RenderFlags.Static, "void", "Make", new ParameterInfo[0]));
        var box = new CodeUnit(null, CxModel.Name("Demo"), new ClassSymbol(RenderFlags.Public, 0, new MethodName("Box"), null, new ArrayList<AttributeSymbol>(1), T(), new ArrayList<ValueTypeNode>(1),
            new ArrayList<MemberGroup>(1) { new MemberGroup(null, members) }), ArrayUtil2<QualifiedName>.Wrap(CxModel.Name("System")));
        var make = new OverloadCandidate(RenderFlags.Public, CxModel.Type("T"), new MethodName("Make"), null, new ArrayList<AttributeSymbol>(1), T(), ArrayUtil2<ParameterInfo>.Wrap(),
            CxModel.Body(new ReturnStatement(new DefaultExpression(CxModel.Type("T")))));
        var boxOfCalc = new NamedCallExpression(new MethodName("Box"), ArrayUtil2<TypeSymbol>.Wrap(CxModel.Type("Calc")));
        ProjectBuilder session = Parsed("<target language=\"CPP\" path-suffix=\"cpp\"/><target language=\"CS\" path-suffix=\"cs\"/>", out string dir, box,
            CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null, make, CxModel.Method(RenderFlags.Public, "void", "Use", new ParameterInfo[0], CxModel.Call(new MemberAccessExpression(boxOfCalc, CxModel.Ref("Make"))))));

        Assert.Empty(Errors(session));
        foreach (BuildTarget target in session.Project.Targets)
            session.Generate(target);
        Assert.Contains("\n{\n  Box<Calc>::Make();\n}\n", File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Calc.cpp")).Replace("\r\n", "\n"));
        string cs = File.ReadAllText(Path.Combine(dir, "src", "outcs", "Demo", "Calc.cs")).Replace("\r\n", "\n");
        Assert.Contains("    public T Make<T>()\n    {\n      return default(T);\n    }\n", cs);
        Assert.Contains("      Box<Calc>.Make();\n", cs);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_WritesAStaticCallOnAGenericTypeNamedWithItsNamespace()
    {
        var parameters = new ArrayList<TypeParameterConstraint>(1) { new TypeParameterConstraint(new MethodName("T"), 0, false, false, false, null) };
        var members = ArrayUtil2<MemberEntry>.Wrap(CxModel.Method(RenderFlags.Public | RenderFlags.Static, "void", "Make", new ParameterInfo[0]));
        var box = new CodeUnit(null, CxModel.Name("Demo"), new ClassSymbol(RenderFlags.Public, 0, new MethodName("Box"), null, new ArrayList<AttributeSymbol>(1), parameters, new ArrayList<ValueTypeNode>(1),
            new ArrayList<MemberGroup>(1) { new MemberGroup(null, members) }), ArrayUtil2<QualifiedName>.Wrap(CxModel.Name("System")));
        var demoBoxOfCalc = new MemberAccessExpression(CxModel.Ref("Demo"), new NamedCallExpression(new MethodName("Box"), ArrayUtil2<TypeSymbol>.Wrap(CxModel.Type("Calc"))));
        ProjectBuilder session = Parsed("<target language=\"CPP\" path-suffix=\"cpp\"/><target language=\"CS\" path-suffix=\"cs\"/><target language=\"JAVA\" path-suffix=\"java\"/>", out string dir, box,
            CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null, CxModel.Method(RenderFlags.Public, "void", "Use", new ParameterInfo[0], CxModel.Call(new MemberAccessExpression(demoBoxOfCalc, CxModel.Ref("Make"))))));

        Assert.Empty(Errors(session));
        foreach (BuildTarget target in session.Project.Targets)
            session.Generate(target);
        Assert.Contains("\n{\n  Box<Calc>::Make();\n}\n", File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Calc.cpp")).Replace("\r\n", "\n"));
        Assert.Contains("\n      Box<Calc>.Make();\n", File.ReadAllText(Path.Combine(dir, "src", "outcs", "Demo", "Calc.cs")).Replace("\r\n", "\n"));
        Assert.Contains("\n    Box.Make();\n", File.ReadAllText(Path.Combine(dir, "src", "outjava", "src", "main", "java", "demo", "Calc.java")).Replace("\r\n", "\n"));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_WritesAGenericCallsTypeArguments()
    {
        var parameters = new ArrayList<TypeParameterConstraint>(1) { new TypeParameterConstraint(new MethodName("T"), 0, false, false, false, null) };
        var make = new OverloadCandidate(RenderFlags.Public, CxModel.Type("T"), new MethodName("Make"), null, new ArrayList<AttributeSymbol>(1), parameters, ArrayUtil2<ParameterInfo>.Wrap(),
            CxModel.Body(new ReturnStatement(new DefaultExpression(CxModel.Type("T")))));
        var call = CxStatements.Invoke(new NamedCallExpression(new MethodName("Make"), ArrayUtil2<TypeSymbol>.Wrap(CxModel.Type("Calc"))));
        ProjectBuilder session = Parsed("<target language=\"CPP\" path-suffix=\"cpp\"/><target language=\"CS\" path-suffix=\"cs\"/><target language=\"JAVA\" path-suffix=\"java\"/>", out string dir,
            CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null, CxModel.Field(RenderFlags.None, "Calc", "c0"), make, CxModel.Method(RenderFlags.Public, "void", "Use", new ParameterInfo[0], CxStatements.Assign(CxModel.Ref("c0"), call))));

        Assert.Empty(Errors(session));
        foreach (BuildTarget target in session.Project.Targets)
            session.Generate(target);
        Assert.Contains("c0 = Make<Calc>();", File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Calc.cpp")));
        Assert.Contains("c0 = Make<Calc>();", File.ReadAllText(Path.Combine(dir, "src", "outcs", "Demo", "Calc.cs")));
        Assert.Contains("c0 = this.<Calc>Make();", File.ReadAllText(Path.Combine(dir, "src", "outjava", "src", "main", "java", "demo", "Calc.java")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_WritesAGenericMemberCallsTypeArguments()
    {
        var parameters = new ArrayList<TypeParameterConstraint>(1) { new TypeParameterConstraint(new MethodName("T"), 0, false, false, false, null) };
        var make = new OverloadCandidate(RenderFlags.Public, CxModel.Type("T"), new MethodName("Make"), null, new ArrayList<AttributeSymbol>(1), parameters, ArrayUtil2<ParameterInfo>.Wrap(),
            CxModel.Body(new ReturnStatement(new DefaultExpression(CxModel.Type("T")))));
        var call = CxStatements.Invoke(new MemberAccessExpression(CxModel.Ref("c"), new NamedCallExpression(new MethodName("Make"), ArrayUtil2<TypeSymbol>.Wrap(CxModel.Type("Calc")))));
        ProjectBuilder session = Parsed("<target language=\"CPP\" path-suffix=\"cpp\"/><target language=\"CS\" path-suffix=\"cs\"/><target language=\"JAVA\" path-suffix=\"java\"/>", out string dir,
            CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null, CxModel.Field(RenderFlags.None, "Calc", "c0"), make,
                CxModel.Method(RenderFlags.Public, "void", "Use", new[] { CxModel.Param("Calc", "c") }, CxStatements.Assign(CxModel.Ref("c0"), call))));

        Assert.Empty(Errors(session));
        foreach (BuildTarget target in session.Project.Targets)
            session.Generate(target);
        Assert.Contains("c0 = c->Make<Calc>();", File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Calc.cpp")));
        Assert.Contains("c0 = c.Make<Calc>();", File.ReadAllText(Path.Combine(dir, "src", "outcs", "Demo", "Calc.cs")));
        Assert.Contains("c0 = c.<Calc>Make();", File.ReadAllText(Path.Combine(dir, "src", "outjava", "src", "main", "java", "demo", "Calc.java")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_CppTarget_WritesAMethodThatThrowsWithoutNoexcept()
    {
        var guard = CxModel.Method(RenderFlags.Public, "void", "Guard", new[] { CxModel.Param("Calc", "other"), CxModel.Param("Exception", "error") },
            new IfStatement(new BinaryExpression(CxModel.Ref("other"), Level.Equal, CxModel.Ref("nothing")), new ThrowStatement(CxModel.Ref("error"))));
        ProjectBuilder session = Parsed("<target language=\"CPP\" path-suffix=\"cpp\"/>", out string dir, CxModel.Class("System", "Exception"), CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null, guard));
        Replace(session, "nothing", CxStatements.Null());
        Finish(session);

        session.Generate(session.Project.Targets.First());

        Assert.Contains("\nvoid Calc::Guard(Calc* other, Exception& error)\n{\n", File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Calc.cpp")).Replace("\r\n", "\n"));
        Directory.Delete(dir, true);
    }
}
