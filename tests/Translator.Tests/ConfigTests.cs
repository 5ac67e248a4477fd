using Xunit;

public class ConfigTests
{
    // The config-script parser (NameNormalizer) makes binary operators under one set of names and
    // the evaluator (ConfigBinaryExpression) switches on another; each pair must be one value.
    [Fact]
    public void ParserAndEvaluatorOperatorNamesAgree()
    {
        Assert.Equal(new[] { Stage.Equal, Stage.Inequal, Stage.Less, Stage.LessOrEqual, Stage.Greater, Stage.GreaterOrEqual,
                Stage.ShiftLeft, Stage.ShiftRight, Stage.Modulo, Stage.LogicAnd, Stage.LogicOr, Stage.LogicXor,
                Stage.ConditionalAnd, Stage.ConditionalOr },
            new[] { Stage.Equals, Stage.NotEquals, Stage.LessThan, Stage.LessThanOrEqual, Stage.GreaterThan, Stage.GreaterThanOrEqual,
                Stage.LeftShift, Stage.RightShift, Stage.Remainder, Stage.And, Stage.Or, Stage.XOr,
                Stage.LogicalAnd, Stage.LogicalOr });
    }

    // Expression nodes (what the script parser builds) evaluate over a scope: an identifier is
    // looked up, numbers multiply, and a string plus a number concatenates.
    [Fact]
    public void ExpressionsEvaluateOverAScope()
    {
        var scope = new ConfigTable();
        scope.Add("n", ConfigValue.NewNumber(4));
        var product = new ConfigBinaryExpression(new IdentifierExpression(scope, null, "n"), Stage.Multiply,
            new HexLiteralExpression(ConfigValue.NewNumber(2.5), false));
        Assert.Equal(10, product.Evaluate(scope).AsNumber);
        var text = new ConfigBinaryExpression(new HexLiteralExpression(ConfigValue.NewString("a"), false), Stage.Add,
            new HexLiteralExpression(ConfigValue.NewNumber(1), false));
        Assert.Equal("a1", text.Evaluate().AsString);
    }

    // A scope finds its own entries before its parent's.
    [Fact]
    public void ScopeEntriesShadowTheParent()
    {
        var parent = new ConfigTable();
        parent.Add("a", ConfigValue.NewNumber(1));
        parent.Add("b", ConfigValue.NewNumber(2));
        var child = new ConfigTable(parent);
        child.Add("a", ConfigValue.NewNumber(3));
        Assert.Equal(3, child.Find("a").AsNumber);
        Assert.Equal(2, child.Find("b").AsNumber);
        Assert.True(child.ContainsField("b"));
        Assert.False(parent.ContainsField("c"));
    }

    // Values convert between the built-in types.
    [Fact]
    public void ValuesConvertBetweenBuiltInTypes()
    {
        Assert.Equal(12.5, ConfigValue.NewString("12.5").AsNumber);
        Assert.Equal("2", ConfigValue.NewNumber(2).AsString);
        Assert.True(ConfigValue.NewString("true").AsBool);
        Assert.Equal(1, ConfigValue.NewBool(true).AsNumber);
        Assert.True(ConfigType.Number.IsConvertibleTo(ConfigType.Text));
        Assert.False(ConfigType.Number.IsConvertibleTo(ConfigType.Path));
    }

    // An enum type is registered under its name; members are found by name or display name, and
    // the last member added is the default.
    [Fact]
    public void EnumTypeFindsItsMembers()
    {
        EnumType colour = EnumType.Create("ConfigTests.Colour", DiagnosticsModule.Instance)
            .AddMember("Red").AddMember("Green", "green").AddMember("Blue").Build();
        Assert.Same(colour, ConfigType.Get("ConfigTests.Colour"));
        Assert.Equal(3, colour.MemberCount);
        Assert.Equal(1, colour.IndexOf("Green"));
        Assert.Equal(1, colour.IndexOf("green", true));
        Assert.Equal(-1, colour.IndexOf("Pink"));
        Assert.Equal("Colour", colour.GetShortName());
        Assert.Equal(2, colour.CreateValue().AsNumber);
        // SetDefault(true) sorts the members and moves the default to the front.
        EnumType shade = EnumType.Create("ConfigTests.Shade", DiagnosticsModule.Instance)
            .AddMember("Red").AddMember("Green").AddMember("Blue").SetDefault(true).Build();
        Assert.Equal(3, shade.MemberCount);
        Assert.Equal(new[] { 0, 1, 2 }, new[] { shade.IndexOf("Blue"), shade.IndexOf("Green"), shade.IndexOf("Red") });
        Assert.Equal(0, shade.CreateValue().AsNumber);
    }

    // A class type's instances start from the field defaults, the subclass inheriting its
    // superclass's fields.
    [Fact]
    public void ClassTypeInstancesHaveTheirFields()
    {
        ClassType shape = ClassType.NewBuilder("ConfigTests.Shape", DiagnosticsModule.Instance)
            .AddField("size", ConfigType.Number, ConfigValue.NewNumber(3)).Build();
        ClassType box = ClassType.NewBuilder("ConfigTests.Box", DiagnosticsModule.Instance).SetSuperClass(shape)
            .AddField("label", ConfigType.Text, ConfigValue.NewString("x")).Build();
        ConfigValue value = box.GetPrototype().NewInstance().SetNumber("size", 5);
        Assert.Equal(5, value.GetNumber("size"));
        Assert.Equal("x", value.GetString("label"));
        Assert.Equal(3, box.GetPrototype().NewInstance().GetNumber("size"));
        Assert.True(box.IsSameOrSubtype(shape));
        Assert.False(shape.IsSameOrSubtype(box));
    }

    // A fresh value whose version was never bumped still computes its size.
    [Fact]
    public void FreshValueComputesItsSize()
    {
        Assert.Equal(4, ConfigType.Text.CreateValue().Size);
    }

    // Unknown and duplicate type names are errors; the script grammar is a licence resource, so
    // without the key a script does not load.
    [Fact]
    public void TypeNameAndLoadErrors()
    {
        Assert.Throws<ConfigException>(() => ConfigType.Get("ConfigTests.NoSuchType"));
        Assert.Same(ConfigType.Path, ConfigType.Get("path"));
        EnumType.Create("ConfigTests.Twice", DiagnosticsModule.Instance).AddMember("A").Build();
        Assert.Throws<ConfigException>(() => EnumType.Create("ConfigTests.Twice", DiagnosticsModule.Instance).AddMember("A").Build());
        Assert.ThrowsAny<TinmanException>(() => NameNormalizer.LoadText("script T;\n\na = 1;\n"));
    }

    // Two chained object suffixes (the tree built by hand, as the script grammar is licence-locked)
    // are each consumed once: the outer, last one is the result and the inner one its base.
    [Fact]
    public void ChainedObjectSuffixesAreConsumedOnce()
    {
        int consumed = 0;
        var suffix = typeof(NameNormalizer).GetMethod("Consume_EXPR_SUFFIX", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).CreateDelegate<SyntaxHandler>();
        Grammar grammar = Grammar.CreateRef("x := 'x' ;").Bind("EXPR_SUFFIX", new GrammarAction(suffix))
            .Bind("N", new GrammarAction((source, node, settings) => new HexLiteralExpression(ConfigValue.NewNumber(++consumed), false)))
            .Bind((GrammarCallback<GrammarSymbol>)null);
        NameSyntax Node(string kind, params NameSyntax[] children) { var n = new NameSyntax((GrammarSymbol)null, grammar, kind, 0, 1, 2); foreach (var c in children) n.AddChild(c); return n; }
        NameSyntax Link() => Node("SUFFIX_OP_CHAIN", Node("TYPE"), Node("LIST", Node("N")));
        var inner = new ClassType("A", new[] { new VariableDeclaration("v", Point.Empty, ConfigType.Number, Point.Empty, false, Behavior.None, null, null, null, null, null) });
        var outer = new ClassType("B", new[] { new VariableDeclaration("a", Point.Empty, inner, Point.Empty, false, Behavior.None, null, null, null, null, null) });
        var scope = new ScopedSettings();
        ConfigContextExtensions.SetExpectedType(scope, outer);
        var result = (ObjectExpression)Node("EXPR_SUFFIX", Node("N"), Link(), Link()).Consume(new SourceText("x"), scope);
        Assert.Same(inner, result.Base.ResultType);
        Assert.Equal(3, consumed);
    }

    // The heightmap, pyramid and WKT loaders (behind the licence-locked config language) collect
    // their errors and throw them with a null message: the text is the source and the diagnostic.
    [Fact]
    public void ErrorsThrownWithoutMessageNameSourceAndDiagnostic()
    {
        var errors = new ErrorCollector();
        errors.AddForField("height", ConfigMessageFactory.Create(), null);
        Assert.Equal("Heightmap_Config.DoFromValue: Error: Value must be greater than zero.", errors.Errors.ToException("Heightmap_Config.DoFromValue", null).Message);
    }

    // A path plus an extension text changes the path's extension.
    [Fact]
    public void PathPlusExtensionChangesTheExtension()
    {
        var sum = new ConfigBinaryExpression(new HexLiteralExpression(ConfigValue.NewPath(FilePath.Parse("/o/out")), false), Stage.Add,
            new HexLiteralExpression(ConfigValue.NewString(".log"), false));
        Assert.Equal(FilePath.Parse("/o/out.log"), sum.Evaluate().AsPath);
    }

    // path_exists (called directly, as the script grammar is licence-locked) checks for a file with
    // its default flag true and for a directory with false.
    [Fact]
    public void PathExistsTellsFilesFromDirectories()
    {
        var exists = typeof(NameNormalizer).GetMethod("Implement_path_exists", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).CreateDelegate<Producer>();
        var dir = System.IO.Directory.CreateTempSubdirectory();
        try
        {
            string file = System.IO.Path.Combine(dir.FullName, "a.txt");
            System.IO.File.WriteAllText(file, "a");
            bool Exists(string path, bool isFile)
            {
                var arguments = new ArrayList<ConfigValue>(2);
                arguments.Add(ConfigValue.NewPath(FilePath.Parse(path)));
                arguments.Add(ConfigValue.NewBool(isFile));
                return exists(null, arguments).AsBool;
            }
            Assert.True(Exists(file, true));
            Assert.False(Exists(dir.FullName, true));
            Assert.True(Exists(dir.FullName, false));
            Assert.False(Exists(file, false));
        }
        finally
        {
            dir.Delete(true);
        }
    }

    // The script parser builds unary nodes with Minus, Plus and Inv; the evaluator must take them
    // as negation, parent directory of a path and bitwise complement.
    [Fact]
    public void UnaryOperatorsAsTheParserBuildsThem()
    {
        Assert.Equal(-5, new ConfigUnaryExpression(Direction.Minus, new HexLiteralExpression(ConfigValue.NewNumber(5), false)).Evaluate().AsNumber);
        Assert.Equal(-6, new ConfigUnaryExpression(Direction.Inv, new HexLiteralExpression(ConfigValue.NewNumber(5), false)).Evaluate().AsNumber);
        Assert.Equal(FilePath.Parse("/a"), new ConfigUnaryExpression(Direction.Plus, new HexLiteralExpression(ConfigValue.NewPath(FilePath.Parse("/a/b.txt")), false)).Evaluate().AsPath);
    }

    // Defining a symbol advances the scope's local revision, so its cached names are rebuilt.
    [Fact]
    public void ScopeNamesFollowNewSymbols()
    {
        var scope = new VariableScope();
        scope.DefineSymbol("a", ConfigType.Number);
        Assert.True(scope.ContainsField("a"));
        scope.DefineSymbol("b", ConfigType.Number);
        Assert.True(scope.ContainsField("b"));
        Assert.Equal(2, scope.Count);
    }

    // A lookup with arguments passes over the local value (on to the parent) and leaves it alone.
    [Fact]
    public void ScopeFindWithArgumentsSkipsTheLocalValue()
    {
        var scope = new VariableScope();
        ConfigValue local = scope.BindSymbol("f", ConfigType.Number);
        Assert.Null(scope.Find("f", new ConfigValue[0]));
        Assert.Same(local, scope.Find("f"));
    }

    // "list select expr" maps each element "#", "list where test" keeps the elements passing the
    // test, with the modes the script parser gives them.
    [Fact]
    public void SelectMapsAndWhereFiltersAList()
    {
        var items = new VariableScope();
        items.DefineSymbol("#", ConfigType.Number);
        var list = new ArrayExpression(ConfigType.Number.MakeArrayType(), default, true,
            new ConfigExpression[] { new HexLiteralExpression(ConfigValue.NewNumber(3), false), new HexLiteralExpression(ConfigValue.NewNumber(1), false) }, false);
        var element = new IdentifierExpression(items, null, "#");

        ConfigList mapped = new ForEachExpression(list, new ConfigBinaryExpression(element, Stage.Multiply, new HexLiteralExpression(ConfigValue.NewNumber(10), false)), ToggleState.Select).Evaluate(new ConfigTable()).Elements;
        ConfigList kept = new ForEachExpression(list, new ConfigBinaryExpression(element, Stage.Greater, new HexLiteralExpression(ConfigValue.NewNumber(2), false)), ToggleState.Where).Evaluate(new ConfigTable()).Elements;

        Assert.Equal(new double[] { 30, 10 }, new[] { mapped.GetAt(0).AsNumber, mapped.GetAt(1).AsNumber });
        Assert.Equal(1, kept.Count);
        Assert.Equal(3, kept.GetAt(0).AsNumber);
    }
}
