using System;
using System.IO;
using System.Linq;
using Xunit;

public class GeneratorTests
{
    [Fact]
    public void NativeRegionParser_FindsRegionAndItsGuid()
    {
        var parser = new NativeRegionParser();
        var id = Guid.NewGuid();

        Assert.Equal(LineState.Outside, parser.ParseLine("int x;"));
        Assert.Equal(LineState.Begin, parser.ParseLine("  #region Native {" + id + "}  "));
        Assert.Equal(id, parser.NativeGuid);
        Assert.Equal(LineState.Inside, parser.ParseLine("x = 1;"));
        Assert.Equal(LineState.End, parser.ParseLine("#endregion"));
        Assert.Equal(LineState.Outside, parser.ParseLine("#endregion"));
        // A nested region's #endregion stays inside.
        Assert.Equal(LineState.Begin, parser.ParseLine("#region Native {" + id + "}"));
        Assert.Equal(LineState.Inside, parser.ParseLine("#region Inner"));
        Assert.Equal(LineState.Inside, parser.ParseLine("#endregion"));
        Assert.Equal(LineState.End, parser.ParseLine("#endregion"));
    }

    [Fact]
    public void NativeRegionParser_MarkerWithExtraTextDoesNotOpen()
    {
        var parser = new NativeRegionParser();

        Assert.Equal(LineState.Outside, parser.ParseLine("#region Native {" + Guid.Empty + "} x"));
        Assert.Equal(LineState.Outside, parser.ParseLine("#region Other {" + Guid.Empty + "}"));
    }

    [Fact]
    public void SourceWriter_WrapsAtMarkedBreakWithContinuationIndent()
    {
        var text = new System.IO.StringWriter();
        var writer = new SourceWriter(text, 20);
        writer.WriteText("call");
        writer.BeginParenGroup();
        foreach (string arg in new[] { "alpha", "beta", "gamma" })
        {
            writer.WriteText(arg + ",");
            writer.MarkBreak();
            writer.Space();
        }
        writer.WriteText("delta");
        writer.EndGroup();
        writer.WriteLine(";");
        Assert.Equal("call(alpha, beta,\n    gamma, delta);\n", text.ToString().Replace("\r\n", "\n"));
    }

    private sealed class NoNativeBlocks : GenerationContext
    {
        public string GetConditionText(Guid id, NativeBlockPlacement mode) => null;
    }

    /// <summary>Puts the declaration in namespace Demo of a registry, as the source conversion does.</summary>
    private static T Declare<T>(CoreTypeRegistry registry, T declaration, string name, Modifiers modifiers) where T : DeclarationBase
    {
        declaration.Name.Target = name;
        declaration.Modifiers.Value = modifiers;
        var header = new HeaderNode();
        header.Modifiers.Target.Names.Target = (Context)"Demo";
        header.Modifiers.Target.Items.Add(declaration);
        registry.Entries.Add(header);
        return declaration;
    }

    private static string Write(DeclarationBase declaration, Func<TextWriter, SourceWriterBase> create)
    {
        var text = new StringWriter();
        using (SourceWriterBase writer = create(text))
        {
            writer.Style = ProjectDefaults.DefaultNamingStyle;
            if (writer is CppWriterBase cpp)
                cpp.CurrentScope = new WriterCache("out", ProjectDefaults.DefaultNamingStyle);
            declaration.Accept(writer, null);
        }
        return text.ToString().Replace("\r\n", "\n");
    }

    [Fact]
    public void CodexHeaderWriter_MarksInternalClassPrivate()
    {
        var foo = Declare(new CoreTypeRegistry(), new ClassSymbol2(), "Foo", Modifiers.Internal);

        string text = Write(foo, t => new CodexHeaderWriter(t, new NoNativeBlocks(), "out"));

        Assert.Contains("CODEX_API_PRIVATE", text);
    }

    [Fact]
    public void WriterCache_SharesOneWriterPerFullNameAndIncludesTheTypeHeader()
    {
        var foo = Declare(new CoreTypeRegistry(), new ClassSymbol2(), "Foo", Modifiers.Public);
        var again = Declare(new CoreTypeRegistry(), new ClassSymbol2(), "Foo", Modifiers.Public);
        var cache = new WriterCache("out", ProjectDefaults.DefaultNamingStyle);

        HeaderDependencyWriter dependencies = cache.GetOrCreateWriter(foo);
        var text = new StringWriter();
        var writer = new SourceWriter(text, 120);
        dependencies.EmitFriendIncludes(writer, true, cache);
        writer.Dispose();

        Assert.Same(dependencies, cache.GetOrCreateWriter(again));
        Assert.Equal("#include \"out/Demo/Foo.h\"\n\n", text.ToString().Replace("\r\n", "\n"));
    }

    /// <summary>
    /// A project file with the given targets (output folders src/out + suffix), loaded as the
    /// translator loads it, with class Demo.Foo in its model; returns the project folder.
    /// </summary>
    internal static string LoadProject(string targets, out ProjectFile file, out Workspace workspace)
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(dir, "src", "outcpp", "Demo"));
        File.WriteAllText(Path.Combine(dir, "src", "header.txt"), "Generated.");
        File.WriteAllText(Path.Combine(dir, "p.xml"), "<codex base=\".\"><project base=\"src\" psi=\"p.psi\" header=\"header.txt\" name=\"Hello\" tag=\"t\">"
            + "<project-id guid=\"3f2a6c1e-8b4d-4e57-9a0c-5d7e1b2f4a68\"/>" + targets + "<input default=\"Include\"/>"
            + "<module name=\"Hello\" tag=\"Hello\" output=\"out\"><input default=\"Include\"/></module></project></codex>");
        file = new ProjectFile();
        file.LoadFile(FilePath.Parse(Path.Combine(dir, "p.xml")));
        workspace = file.Projects.First();
        Declare(workspace.Options.Target, new ClassSymbol2(), "Foo", Modifiers.Public);
        return dir;
    }

    private static string CppProject(out Project project, out BuildTarget target)
    {
        string dir = LoadProject("<target language=\"CPP\" path-suffix=\"cpp\"/>", out _, out Workspace workspace);
        project = workspace.Projects.First();
        target = workspace.Targets.First();
        return dir;
    }

    private static OverloadSet2 ColorEnum()
    {
        var color = new OverloadSet2();
        foreach (var (name, value) in new[] { ("Red", 1), ("Green", 2) })
        {
            var item = new ConstantExpression();
            item.Name.Target = name;
            item.IntValue.Value = value;
            color.Overloads.Add(item);
        }
        return color;
    }

    [Fact]
    public void Generate_CppTarget_WritesHeadersAndDefinitionsOfEachType()
    {
        string dir = LoadProject("<target language=\"CPP\" path-suffix=\"cpp\"/>", out ProjectFile file, out Workspace workspace);
        Declare(workspace.Options.Target, ColorEnum(), "Color", Modifiers.Public);

        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());

        string output = Path.Combine(dir, "src", "outcpp", "Demo");
        Assert.Equal(new[] { "Color.h", "Foo.cpp", "Foo.h" }, Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
        string foo = File.ReadAllText(Path.Combine(output, "Foo.h")).Replace("\r\n", "\n");
        Assert.StartsWith("// Foo.h\n//\n// Generated.\n\n#ifndef DEMO_FOO_H\n", foo);
        Assert.Contains("namespace Demo\n{\n  class Foo : public virtual CodeX::Object\n  {\n", foo);
        Assert.EndsWith("  };\n\n}\n\n#endif\n", foo);
        Assert.Contains("#include \"Demo/Foo.h\"", File.ReadAllText(Path.Combine(output, "Foo.cpp")));
        Assert.Contains("  enum class Color\n  {\n    Red = 1,\n\n    Green = 2\n  };\n\n  CODEX_ENUM(Color)\n}", File.ReadAllText(Path.Combine(output, "Color.h")).Replace("\r\n", "\n"));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_CsTarget_WritesEachTypeInItsNamespace()
    {
        string dir = LoadProject("<target language=\"CS\" path-suffix=\"cs\"/>", out ProjectFile file, out Workspace workspace);
        Declare(workspace.Options.Target, ColorEnum(), "Color", Modifiers.Public);

        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());

        string output = Path.Combine(dir, "src", "outcs", "Demo");
        Assert.EndsWith("// Generated.\n\n\nnamespace Demo{\n  public class Foo\n  {\n  }\n}", File.ReadAllText(Path.Combine(output, "Foo.cs")).Replace("\r\n", "\n"));
        Assert.Contains("  public enum Color{\n    Red = 1,\n\n    Green = 2\n  }\n", File.ReadAllText(Path.Combine(output, "Color.cs")).Replace("\r\n", "\n"));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_JavaTarget_WritesOneFilePerTypeInItsPackageFolder()
    {
        string dir = LoadProject("<target language=\"JAVA\" path-suffix=\"java\"/>", out ProjectFile file, out Workspace workspace);
        Declare(workspace.Options.Target, ColorEnum(), "Color", Modifiers.Public);

        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());

        string output = Path.Combine(dir, "src", "outjava", "src", "main", "java", "demo");
        Assert.Equal(new[] { "Color.java", "Foo.java" }, Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
        string color = File.ReadAllText(Path.Combine(output, "Color.java")).Replace("\r\n", "\n");
        Assert.Contains("\npackage demo;\n", color);
        Assert.Contains("public enum Color\n{\n  Red(1),\n\n  Green(2);\n", color);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void JavaGenerator_NamesWithTheProjectStyleWhenANamingStyleIsSet()
    {
        string dir = LoadProject("", out _, out Workspace workspace);
        var generator = new JavaGenerator2();
        generator.Settings.jvl(BuildFlags.NamingStyle, "Declared");
        generator.ApplySettings();
        Assert.Equal("Bar", generator.GetClassName(Declare(workspace.Options.Target, new ClassSymbol2(), "Bar", Modifiers.Public)));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void VcxprojFilterWriter_ListsGeneratedFilesKeepsHandWrittenOnesAndWritesFilters()
    {
        string dir = CppProject(out Project project, out BuildTarget target);
        string vcxproj = Path.Combine(dir, "src", "outcpp", "Hello.vcxproj");
        File.WriteAllText(vcxproj, "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup><ClCompile Include=\"../extra.cpp\" /><ClCompile Include=\"Old.cpp\" /></ItemGroup></Project>");

        VcxprojFilterWriter.Instance.UpdateVcxprojFilters(project, target, false, false);

        string items = File.ReadAllText(vcxproj);
        Assert.Contains("<ClCompile Include=\"../extra.cpp\" />", items);
        Assert.Contains("<ClCompile Include=\"Old.cpp\" />", items);
        Assert.Contains("<ClCompile Include=\"Demo/Foo.cpp\" />", items);
        Assert.Contains("<ClInclude Include=\"Demo/Foo.h\" />", items);
        string filters = File.ReadAllText(vcxproj + ".filters");
        Assert.Contains("<Filter Include=\"Demo\">", filters);
        Assert.Contains("<ClInclude Include=\"Demo/Foo.h\">\r\n      <Filter>Demo</Filter>".Replace("\r\n", Environment.NewLine), filters);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void CMakeSourceUpdater_ReplacesTheSourcesOfTheTargetLibrary()
    {
        string dir = CppProject(out Project project, out BuildTarget target);
        foreach (string name in new[] { "Foo.h", "Foo.cpp", "Extra.cpp" })
            File.WriteAllText(Path.Combine(dir, "src", "outcpp", "Demo", name), "");
        string cmake = Path.Combine(dir, "src", "CMakeLists.txt");
        File.WriteAllText(cmake, "project(x)\nadd_library(other STATIC a.cpp)\nadd_library(outcpp SHARED\n  old.cpp\n)\n");

        CMakeSourceUpdater.Instance.UpdateCMakeSources(project, target, false, false);

        Assert.Equal("project(x)\nadd_library(other STATIC a.cpp)\nadd_library(outcpp SHARED\n        src/outcpp/Demo/Extra.cpp\n        src/outcpp/Demo/Foo.cpp\n"
            + "        src/outcpp/Demo/Foo.h\n        )\n", File.ReadAllText(cmake));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void CMakeSourceUpdater_RejectsALibraryWithoutKindAndAMissingGeneratedFile()
    {
        string dir = CppProject(out Project project, out BuildTarget target);
        string cmake = Path.Combine(dir, "src", "CMakeLists.txt");
        File.WriteAllText(cmake, "add_library(outcpp old.cpp)\n");
        Assert.Equal("Syntax error at offset: 19", Assert.ThrowsAny<Exception>(() => CMakeSourceUpdater.Instance.UpdateCMakeSources(project, target, false, false)).Message);

        File.WriteAllText(cmake, "add_library(outcpp SHARED\n  old.cpp\n)\n");
        Exception missing = Assert.ThrowsAny<Exception>(() => CMakeSourceUpdater.Instance.UpdateCMakeSources(project, target, false, false));
        Assert.StartsWith("File not found: ", missing.Message);
        Assert.EndsWith("Foo.h", missing.Message);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_CppTarget_IncludesTheHeaderOfTheBaseClass()
    {
        string dir = LoadProject("<target language=\"CPP\" path-suffix=\"cpp\"/>", out ProjectFile file, out Workspace workspace);
        var bar = new ClassSymbol2();
        bar.BaseTypes.Add((TypeReference)ErrorFactory2.ConvertName(CxModel.Type("Demo.Foo")));
        Declare(workspace.Options.Target, bar, "Bar", Modifiers.Public);

        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());

        string text = File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Bar.h")).Replace("\r\n", "\n");
        Assert.Contains("#include \"Demo/Foo.h\"", text);
        Assert.Contains("  class Bar : public Foo\n", text);
        Directory.Delete(dir, true);
    }

    /// <summary>Generates class Demo.Item { Item next; public Item Next() { return next; } } for the targets; returns the project folder.</summary>
    private static string GenerateItem(string targets)
    {
        string dir = LoadProject(targets, out ProjectFile file, out Workspace workspace);
        workspace.Options.Target = CxModel.Registry(CxModel.Class("Demo", RenderFlags.Public, 0, "Item", null, CxModel.Field(RenderFlags.Private, "Item", "next"),
            CxModel.Method(RenderFlags.Public, "Item", "Next", new ParameterInfo[0], new ReturnStatement(CxModel.Ref("next")))));
        ((TypeSymbol2)workspace.Options.Target.Resolve((Context)"Demo.Item", true)).AttributeLists[0].Name.Target = "Members";
        ProjectBuilder session = new NamingWordLists(file).CreateSession(workspace);
        foreach (BuildTarget target in workspace.Targets)
            session.Generate(target);
        return dir;
    }

    [Fact]
    public void Generate_WritesTheBodiesOfMethods()
    {
        string dir = GenerateItem("<target language=\"CPP\" path-suffix=\"cpp\"/><target language=\"CS\" path-suffix=\"cs\"/>");

        string cpp = File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Item.cpp")).Replace("\r\n", "\n");
        string cs = File.ReadAllText(Path.Combine(dir, "src", "outcs", "Demo", "Item.cs")).Replace("\r\n", "\n");
        Assert.Contains("\nPtr<Item> Item::Next() noexcept\n{\n  return next;\n}\n", cpp);
        Assert.Contains("\n    public Item Next()\n    {\n      return next;\n    }\n", cs);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_CppTarget_IncludesTheExportHeaderFromTheProjectFolderWithoutATypePrefix()
    {
        string dir = LoadProject("<target language=\"CPP\" path-suffix=\"cpp\"/>", out ProjectFile file, out Workspace workspace);

        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());

        Assert.Contains("#include \"Hello/Hello_Hello.Export.h\"", File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Foo.cpp")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_CppTarget_HoldsFieldsAndReturnsOfClassTypeThroughPointers()
    {
        string dir = GenerateItem("<target language=\"CPP\" path-suffix=\"cpp\"/>");

        string header = string.Concat(File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Item.h")).Where(c => !char.IsWhiteSpace(c)));
        Assert.Contains("CodeX::Ptr<Item>next;", header);
        Assert.Contains("CodeX::Ptr<Item>Next()noexcept;", header);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_CppTarget_SeparatesNoexceptFromOverride()
    {
        string dir = LoadProject("<target language=\"CPP\" path-suffix=\"cpp\"/>", out ProjectFile file, out Workspace workspace);
        workspace.Options.Target = CxModel.Registry(CxModel.Class("System", "Exception"),
            CxModel.Class("Demo", RenderFlags.Public, 0, "Shape", null, CxModel.Method(RenderFlags.Protected | RenderFlags.Abstract, "Shape", "Make", new ParameterInfo[0])),
            CxModel.Class("Demo", RenderFlags.Public | RenderFlags.Sealed, 0, "Box", new[] { "Demo.Shape" }, CxModel.Method(RenderFlags.Protected | RenderFlags.Override, "Shape", "Make", new ParameterInfo[0])));
        foreach (string type in new[] { "Demo.Shape", "Demo.Box" })
            ((TypeSymbol2)workspace.Options.Target.Resolve((Context)type, true)).AttributeLists[0].Name.Target = "Members";

        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());

        Assert.Contains(" Make() noexcept override;", File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Box.h")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_CsTarget_KeepsAReadonlyField()
    {
        string dir = LoadProject("<target language=\"CS\" path-suffix=\"cs\"/>", out ProjectFile file, out Workspace workspace);
        workspace.Options.Target = CxModel.Registry(CxModel.Class("Demo", RenderFlags.Public, 0, "Node", null,
            CxModel.Field(RenderFlags.Protected | RenderFlags.ReadOnly, "Node", "owner")));
        ((TypeSymbol2)workspace.Options.Target.Resolve((Context)"Demo.Node", true)).AttributeLists[0].Name.Target = "Members";

        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());

        Assert.Contains("\n    protected readonly Node owner;\n", File.ReadAllText(Path.Combine(dir, "src", "outcs", "Demo", "Node.cs")).Replace("\r\n", "\n"));
        Directory.Delete(dir, true);
    }

    /// <summary>Generates the C# of <paramref name="registry"/> as a Cs target does; returns Demo/<paramref name="type"/>.cs.</summary>
    private static string GenerateCs(CoreTypeRegistry registry, string type)
    {
        string dir = LoadProject("<target language=\"CS\" path-suffix=\"cs\"/>", out ProjectFile file, out Workspace workspace);
        workspace.Options.Target = registry;
        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());
        string cs = File.ReadAllText(Path.Combine(dir, "src", "outcs", "Demo", type + ".cs")).Replace("\r\n", "\n");
        Directory.Delete(dir, true);
        return cs;
    }

    [Fact]
    public void Generate_CsTarget_WritesEveryStatementExpressionAndLiteral()
    {
        CoreTypeRegistry registry = CxStatements.Registry();
        var debug = new ListNode3();
        debug.Children.Add(new NamedNode { Name = { Target = "checked" } });
        CxStatements.BodyOf(registry, "Demo.Box", "Guard").Add(debug);

        string cs = GenerateCs(registry, "Box");
        Assert.Contains("public int Sum(int[] items, int n)\n    {\n      int total = n;\n      for (int i = n; i < n; i++) {\n        if (items[i] < total)\n          continue;\n"
            + "        total += items[i];\n      }\n      foreach (int v in items) {\n        total = total + v;\n      }\n      while (total > n) {\n        total = total / n;\n      }\n"
            + "      do {\n        --total;\n      } while (total > n);\n      if (n == total) {\n        return n;\n      }\n      else if (n < total) {\n        return items[n];\n      }\n"
            + "      else {\n        total = -total;\n      }\n      switch (n) {\n        case One:\n        case Two:\n          total = n;\n          break;\n        default:\n"
            + "          total = !n;\n          break;\n      }\n      return total;\n    }\n", cs);
        Assert.Contains("      double d;\n      string s;\n      char c;\n      bool f;\n      Box b = new Box();\n      count = b != other ? (int)d : ~count;\n"
            + "      int[] sized = new int[n];\n      int[] listed = new int[] { n, count };\n      base.Run();\n      count = 7;\n      count = (count + 1) * 2;\n      d = 1.5;\n"
            + "      s = \"a\\n\";\n      c = 'x';\n      f = true;\n      f = !false;\n      b = null;\n      return this;\n    }\n", cs);
        Assert.Contains("      try {\n        throw new Exception();\n      }\n      catch (Exception e) {\n        count = -count;\n      }\n      finally {\n        ++count;\n      }\n"
            + "      #if DEBUG\n      // checked\n      #endif\n    }\n", cs);
    }

    [Fact]
    public void Generate_CsTarget_WritesAConstructorOnce()
    {
        CoreTypeRegistry registry = CxModel.Registry(CxModel.Class("Demo", "Box"));
        ((AttributeSection)CxModel.Constructor(registry, "Demo.Box", Modifiers.Public).Parent).Name.Target = "Members";

        Assert.Contains("#region Members\n    public Box()\n    {\n    }\n\n    #endregion", GenerateCs(registry, "Box"));
    }

    [Fact]
    public void Generate_CsTarget_WritesADelegate()
    {
        var measure = new DelegateSymbol(RenderFlags.Public, CxModel.Type("Box"), new MethodName("Measure"), null, new ArrayList<AttributeSymbol>(1),
            new ArrayList<TypeParameterConstraint>(1), ArrayUtil2<ParameterInfo>.Wrap(new[] { CxModel.Param("Box", "b") }));
        CoreTypeRegistry registry = CxModel.Registry(CxModel.Class("Demo", "Box"), new CodeUnit(null, CxModel.Name("Demo"), measure));

        Assert.Contains("public delegate Box Measure(Box b);", GenerateCs(registry, "Measure"));
    }

    [Fact]
    public void Generate_JavaTarget_WritesTheFieldsAndMethodsOfAClass()
    {
        string dir = GenerateItem("<target language=\"JAVA\" path-suffix=\"java\"/>");

        string java = File.ReadAllText(Path.Combine(dir, "src", "outjava", "src", "main", "java", "demo", "Item.java")).Replace("\r\n", "\n");
        Assert.EndsWith("\npackage demo;\n\npublic class Item\n{\n  private Item next;\n\n  public Item Next()\n  {\n    return next;\n  }\n}\n", java);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_JavaTarget_WritesTheStatementsAndExpressionsOfMethodBodies()
    {
        string dir = LoadProject("<target language=\"JAVA\" path-suffix=\"java\"/>", out ProjectFile file, out Workspace workspace);
        workspace.Options.Target = CxStatements.Registry();

        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());

        string java = File.ReadAllText(Path.Combine(dir, "src", "outjava", "src", "main", "java", "demo", "Box.java")).Replace("\r\n", "\n");
        Assert.Contains("\n  {\n    int total = n;\n    for (int i = n; i < n; i++)\n    {\n      if (items[i] < total)\n        continue;\n      total += items[i];\n    }\n"
            + "    for (int v : items)\n    {\n      total = total + v;\n    }\n    while (total > n)\n    {\n      total = total / n;\n    }\n    do\n    {\n      --total;\n    }\n"
            + "    while (total > n);\n    if (n == total)\n    {\n      return n;\n    }\n    else if (n < total)\n    {\n      return items[n];\n    }\n    else\n    {\n      total = -total;\n    }\n"
            + "    switch (n)\n    {\n      case One:\n      case Two:\n        total = n;\n        break;\n      default:\n        total = !n;\n        break;\n    }\n    return total;\n  }\n", java);
        Assert.Contains("\n    boolean f;\n    Box b = new Box();\n    count = b != other ? (int) d : ~count;\n    int[] sized = new int[n];\n    int[] listed = new int[] { n, count };\n"
            + "    super.Run();\n    count = 7;\n    count = (count + 1) * 2;\n    d = 1.5;\n    s = \"a\\n\";\n    c = 'x';\n    f = true;\n    f = !false;\n    b = null;\n    return this;\n  }\n", java);
        Assert.Contains("\n    try\n    {\n      throw new Exception();\n    }\n    catch (Exception e)\n    {\n      count = -count;\n    }\n    finally\n    {\n      ++count;\n    }\n", java);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_JavaTarget_WritesBaseTypesInterfacesConstantsPropertiesAndArrayTypes()
    {
        string dir = LoadProject("<target language=\"JAVA\" path-suffix=\"java\"/>", out ProjectFile file, out Workspace workspace);
        var name = new PropertySymbol(RenderFlags.Public, CxModel.Type("string"), new MethodName("Name"), null, new ArrayList<AttributeSymbol>(1), 0,
            CxModel.Body(new ReturnStatement(CxModel.Ref("tag"))), CxModel.Body(), null);
        var max = new ConstantMember(RenderFlags.Public, CxStatements.Variable(CxStatements.Int, "Max", CxModel.Ref("Limit")), null, new ArrayList<AttributeSymbol>(1));
        workspace.Options.Target = CxModel.Registry(CxModel.Class("System", "string"), CxModel.Class("Demo", RenderFlags.Public, 1, "IShape", null), CxModel.Class("Demo", "Shape"),
            CxModel.Class("Demo", RenderFlags.Public, 0, "Box", new[] { "Demo.Shape", "Demo.IShape" }, max, CxModel.Field(RenderFlags.Private, "object", "tag"), name,
                CxStatements.Method(RenderFlags.Public, CxModel.Type("void"), "Fill", new[] { CxStatements.Param(CxStatements.ArrayOf(CxModel.Type("string")), "items") })));
        ((TypeSymbol2)workspace.Options.Target.Resolve((Context)"Demo.Box", true)).AttributeLists[0].Name.Target = "Members";

        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());

        string output = Path.Combine(dir, "src", "outjava", "src", "main", "java", "demo");
        Assert.EndsWith("\npublic interface IShape\n{\n}\n", File.ReadAllText(Path.Combine(output, "IShape.java")).Replace("\r\n", "\n"));
        Assert.EndsWith("\npublic class Box extends Shape implements IShape\n{\n  public static final int Max = Limit;\n\n  private Object tag;\n\n"
            + "  public String GetName()\n  {\n    return tag;\n  }\n\n  public void SetName(String value)\n  {\n  }\n\n  public void Fill(String[] items)\n  {\n  }\n}\n",
            File.ReadAllText(Path.Combine(output, "Box.java")).Replace("\r\n", "\n"));
        Directory.Delete(dir, true);
    }

    /// <summary>Generates CxStatements' Demo.Box, changed by <paramref name="change"/>, for the Java target; returns the text of Box.java.</summary>
    private static string GenerateJavaBox(Action<CoreTypeRegistry> change)
    {
        string dir = LoadProject("<target language=\"JAVA\" path-suffix=\"java\"/>", out ProjectFile file, out Workspace workspace);
        CoreTypeRegistry registry = CxStatements.Registry();
        change(registry);
        workspace.Options.Target = registry;
        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());
        string java = File.ReadAllText(Path.Combine(dir, "src", "outjava", "src", "main", "java", "demo", "Box.java")).Replace("\r\n", "\n");
        Directory.Delete(dir, true);
        return java;
    }

    [Fact]
    public void Generate_JavaTarget_RethrowsTheCaughtVariable()
    {
        string java = GenerateJavaBox(registry => ((TryNode)CxStatements.BodyOf(registry, "Demo.Box", "Guard")[0]).CatchBody.Value.Children.Add(new lv()));

        Assert.Contains("\n    catch (Exception e)\n    {\n      count = -count;\n      throw e;\n    }\n", java);
    }

    [Fact]
    public void Generate_JavaTarget_WritesAsAndDefaultInJavaForms()
    {
        string java = GenerateJavaBox(registry =>
        {
            ItemList<Statement2> fill = CxStatements.BodyOf(registry, "Demo.Box", "Fill");
            fill.Insert(fill.Count - 1, CxStatements.Set("b", new WrappedExpression { Inner = { Target = CxStatements.Name("other") }, Reference = { Target = ErrorFactory2.ConvertName(CxModel.Type("Box")) } }));
            fill.Insert(fill.Count - 1, CxStatements.Set("count", new LeafNode { Reference = { Target = Defaults.Int } }));
        });

        Assert.Contains("\n    b = (other instanceof Box ? (Box) other : null);\n    count = (int) 0;\n    return this;\n", java);
    }

    [Fact]
    public void Generate_JavaTarget_NamesACatchWithoutAVariableName()
    {
        string java = GenerateJavaBox(registry => ((TryNode)CxStatements.BodyOf(registry, "Demo.Box", "Guard")[0]).CatchVariable.Value.Name.Target = null);

        Assert.Contains("\n    catch (Exception e$)\n    {\n      count = -count;\n    }\n", java);
    }

    [Fact]
    public void Generate_JavaTarget_CallsTheBaseConstructorWithItsArguments()
    {
        string java = GenerateJavaBox(registry =>
        {
            ConstructorInitializer box = CxModel.Constructor(registry, "Demo.Box", Modifiers.Public, CxStatements.Do(CxStatements.Unary(Priority.PreIncrement, CxModel.Ref("count"))));
            box.Initializer.Value = InitializerKind.Base;
            box.BaseArguments.Add(CxStatements.Integer(7));
        });

        Assert.Contains("\n  public Box()\n  {\n    super(7);\n    ++count;\n  }\n", java);
    }

    [Fact]
    public void Generate_JavaTarget_WritesTypeParametersAndTypeArguments()
    {
        string dir = LoadProject("<target language=\"JAVA\" path-suffix=\"java\"/>", out ProjectFile file, out Workspace workspace);
        ArrayList<TypeParameterConstraint> Parameter(string name)
        {
            var list = new ArrayList<TypeParameterConstraint>(1);
            list.Add(new TypeParameterConstraint(new MethodName(name), 0, false, false, false, null));
            return list;
        }
        var keep = new OverloadCandidate(RenderFlags.Public, CxModel.Type("U"), new MethodName("Keep"), null, new ArrayList<AttributeSymbol>(1), Parameter("U"),
            ArrayUtil2<ParameterInfo>.Wrap(CxModel.Param("U", "value")), CxModel.Body(new ReturnStatement(CxModel.Ref("value"))));
        var holder = new ClassSymbol(RenderFlags.Public, 0, new MethodName("Holder"), null, new ArrayList<AttributeSymbol>(1), Parameter("T"), new ArrayList<ValueTypeNode>(1),
            new ArrayList<MemberGroup>(1) { new MemberGroup(null, ArrayUtil2<MemberEntry>.Wrap(CxModel.Field(RenderFlags.Public, "T", "item"), keep)) });
        ValueTypeNode HolderOfCalc() => new GenericTypeReference(CxModel.Name("Holder"), ArrayUtil2<TypeSymbol>.Wrap(CxModel.Type("Calc")));
        workspace.Options.Target = CxModel.Registry(new CodeUnit(null, CxModel.Name("Demo"), holder), CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null,
            new StructField(RenderFlags.Private, CxStatements.Variable(HolderOfCalc(), "h"), null, new ArrayList<AttributeSymbol>(1)),
            CxModel.Method(RenderFlags.Public, "void", "Use", new ParameterInfo[0], CxStatements.Assign(CxModel.Ref("h"), CxStatements.New(HolderOfCalc())))));
        foreach (string type in new[] { "Demo.Holder", "Demo.Calc" })
            ((TypeSymbol2)workspace.Options.Target.Resolve((Context)type, true)).AttributeLists[0].Name.Target = "Members";

        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());

        string output = Path.Combine(dir, "src", "outjava", "src", "main", "java", "demo");
        Assert.EndsWith("\npublic class Holder<T>\n{\n  public T item;\n\n  public <U> U Keep(U value)\n  {\n    return value;\n  }\n}\n",
            File.ReadAllText(Path.Combine(output, "Holder.java")).Replace("\r\n", "\n"));
        string calc = File.ReadAllText(Path.Combine(output, "Calc.java")).Replace("\r\n", "\n");
        Assert.Contains("\n  private Holder<Calc> h;\n", calc);
        Assert.Contains("\n    h = new Holder<Calc>();\n", calc);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_WritesOperatorsCallsAssignmentsAndMemberAccess()
    {
        string dir = LoadProject("<target language=\"CPP\" path-suffix=\"cpp\"/><target language=\"CS\" path-suffix=\"cs\"/>", out ProjectFile file, out Workspace workspace);
        var add = CxModel.Method(RenderFlags.Public, "Item", "Add", new[] { CxModel.Param("Item", "a"), CxModel.Param("Item", "b") },
            new ReturnStatement(new BinaryExpression(new BinaryExpression(CxModel.Ref("a"), Level.Add, CxModel.Ref("b")), Level.Multiply, CxModel.Ref("a"))));
        var link = CxModel.Method(RenderFlags.Public, "Item", "Link", new[] { CxModel.Param("Item", "other") },
            new ExpressionStatement(new BinaryExpression(CxModel.Ref("next"), Level.Assign, new InvocationExpression(CxModel.Ref("Link"), ArrayUtil2<Argument>.Wrap(new[] { new Argument(CxModel.Ref("other")) })))),
            new ReturnStatement(new MemberAccessExpression(CxModel.Ref("other"), CxModel.Ref("next"))));
        workspace.Options.Target = CxModel.Registry(CxModel.Class("Demo", RenderFlags.Public, 0, "Item", null, CxModel.Field(RenderFlags.Private, "Item", "next"), add, link));
        ((TypeSymbol2)workspace.Options.Target.Resolve((Context)"Demo.Item", true)).AttributeLists[0].Name.Target = "Members";
        ProjectBuilder session = new NamingWordLists(file).CreateSession(workspace);
        foreach (BuildTarget target in workspace.Targets)
            session.Generate(target);

        string cpp = File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Item.cpp")).Replace("\r\n", "\n");
        string cs = File.ReadAllText(Path.Combine(dir, "src", "outcs", "Demo", "Item.cs")).Replace("\r\n", "\n");
        Assert.Contains("\n{\n  return (a + b) * a;\n}\n", cpp);
        Assert.Contains("\n{\n  next = Link(other);\n  return other->next;\n}\n", cpp);
        Assert.Contains("\n    {\n      return (a + b) * a;\n    }\n", cs);
        Assert.Contains("\n    {\n      next = Link(other);\n      return other.next;\n    }\n", cs);
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Generates CxStatements' Demo.Box for the C++ target, with the converted "// note" and debug
    /// block "count = 0;" after Guard's try statement; returns the text of Box.cpp.
    /// </summary>
    private static string GenerateCppBox()
    {
        string dir = LoadProject("<target language=\"CPP\" path-suffix=\"cpp\"/>", out ProjectFile file, out Workspace workspace);
        workspace.Options.Target = CxStatements.Registry();
        ItemList<Statement2> guard = CxStatements.BodyOf(workspace.Options.Target, "Demo.Box", "Guard");
        guard.Add(new NamedNode { Name = { Target = "note" } });
        guard.Add(new ListNode3 { Children = { CxStatements.Set("count", CxStatements.Integer(0)) } });
        new NamingWordLists(file).CreateSession(workspace).Generate(workspace.Targets.First());
        string text = File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Box.cpp")).Replace("\r\n", "\n");
        Directory.Delete(dir, true);
        return text;
    }

    [Fact]
    public void Generate_CppTarget_WritesEveryStatementAndExpression()
    {
        string cpp = GenerateCppBox();

        Assert.Contains("\n{\n  int32 total = n;\n  for (int32 i = n; i < n; i++)\n  {\n    if (items[i] < total)\n      continue;\n    total += items[i];\n  }\n"
            + "  for (int32 v : items)\n  {\n    total = total + v;\n  }\n  while (total > n)\n  {\n    total = total / n;\n  }\n"
            + "  do\n  {\n    --total;\n  }\n  while (total > n);\n"
            + "  if (n == total)\n  {\n    return n;\n  }\n  else if (n < total)\n  {\n    return items[n];\n  }\n  else\n  {\n    total = -total;\n  }\n"
            + "  switch (n)\n  {\n    case One:\n    case Two:\n      total = n;\n      break;\n    default:\n      total = !n;\n      break;\n  }\n  return total;\n}\n", cpp);
        Assert.Contains("\n{\n  float64 d;\n  String s;\n  zchar c;\n  bool f;\n  Box::ptr b = CODEX_NEW Box();\n  count = b != other ? static_cast<int32>(d) : ~count;\n"
            + "  Array<int32> sized = Array<int32>(n);\n  Array<int32> listed = Array<int32>{n, count};\n  Shape::Run();\n"
            + "  count = 7;\n  count = (count + 1) * 2;\n  d = 1.5;\n  s = \"a\\n\"_CX;\n  c = L'x';\n  f = true;\n  f = !false;\n  b = nullptr;\n  return this;\n}\n", cpp);
        Assert.Contains("\n  }\n  // note\n  #ifdef _DEBUG\n  count = 0;\n  #endif\n}\n", cpp);
    }

    [Fact]
    public void Generate_CppTarget_CatchesByReference()
    {
        Assert.Contains("\n    catch (Exception& e)\n", GenerateCppBox());
    }

    [Fact]
    public void Generate_CppTarget_ThrowsANewObjectByValue()
    {
        Assert.Contains("\n      throw Exception();\n", GenerateCppBox());
    }

    [Fact]
    public void Generate_CppTarget_NamesTheFinallyGuardApartFromTheFunction()
    {
        Assert.Contains("\n    auto finally_ = finally([&]()\n", GenerateCppBox());
    }

    /// <summary>
    /// Generates class Demo.Calc { private int count; public int Size { get { return count; } set { count = value; } }
    /// public void Use(object o, Calc other) { Calc c2 = (Calc)o; Size = count; count = other.Size; other.Size = Size; }
    /// public void Grow(Calc other) { Size += 3; Size++; other.Size -= 2; --other.Size; count += 3; } }
    /// for the targets (Grow's literals are set converted, as the grammar parses them); returns the project folder.
    /// </summary>
    private static string GenerateCalc(string targets)
    {
        string dir = LoadProject(targets, out ProjectFile file, out Workspace workspace);
        var size = new PropertySymbol(RenderFlags.Public, CxStatements.Int, new MethodName("Size"), null, new ArrayList<AttributeSymbol>(1), 0,
            CxModel.Body(new ReturnStatement(CxModel.Ref("count"))), CxModel.Body(CxStatements.Assign(CxModel.Ref("count"), CxModel.Ref("value"))), null);
        var use = CxStatements.Method(RenderFlags.Public, CxModel.Type("void"), "Use", new[] { CxModel.Param("object", "o"), CxModel.Param("Calc", "other") },
            CxStatements.Local(CxModel.Type("Calc"), "c2", CxStatements.Cast(CxModel.Type("Calc"), CxModel.Ref("o"))),
            CxStatements.Assign(CxModel.Ref("Size"), CxModel.Ref("count")),
            CxStatements.Assign(CxModel.Ref("count"), CxStatements.Member(CxModel.Ref("other"), "Size")),
            CxStatements.Assign(CxStatements.Member(CxModel.Ref("other"), "Size"), CxModel.Ref("Size")));
        var grow = CxStatements.Method(RenderFlags.Public, CxModel.Type("void"), "Grow", new[] { CxModel.Param("Calc", "other") },
            CxStatements.Do(CxStatements.Binary(CxModel.Ref("Size"), Level.AddAssign, CxModel.Ref("count"))),
            CxStatements.Do(CxStatements.Unary(Priority.PostIncrement, CxModel.Ref("Size"))),
            CxStatements.Do(CxStatements.Binary(CxStatements.Member(CxModel.Ref("other"), "Size"), Level.SubtractAssign, CxModel.Ref("count"))),
            CxStatements.Do(CxStatements.Unary(Priority.PreDecrement, CxStatements.Member(CxModel.Ref("other"), "Size"))),
            CxStatements.Do(CxStatements.Binary(CxModel.Ref("count"), Level.AddAssign, CxModel.Ref("count"))));
        CoreTypeRegistry registry = workspace.Options.Target = CxModel.Registry(CxModel.Class("Demo", RenderFlags.Public, 0, "Calc", null, CxModel.Field(RenderFlags.Private, "int", "count"), size, use, grow));
        CxModel.UseKeywordTypes(registry);
        ((TypeSymbol2)registry.Resolve((Context)"Demo.Calc", true)).AttributeLists[0].Name.Target = "Members";
        ItemList<Statement2> body = CxStatements.BodyOf(registry, "Demo.Calc", "Grow");
        foreach ((int at, long value) in new[] { (0, 3L), (2, 2L), (4, 3L) })
            ((MaxSizeExpression)((ReferenceNode2)body[at]).TargetRef.Target).Bound.Target = CxStatements.Integer(value);
        registry.ApplyDefaults();
        ProjectBuilder session = new NamingWordLists(file).CreateSession(workspace);
        foreach (BuildTarget target in workspace.Targets)
            session.Generate(target);
        return dir;
    }

    [Fact]
    public void Generate_CppTarget_CastsToAClassInItsPointerForm()
    {
        string dir = GenerateCalc("<target language=\"CPP\" path-suffix=\"cpp\"/>");

        Assert.Contains("\n  Calc::ptr c2 = static_cast<Ptr<Calc> >(o);\n", File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Calc.cpp")).Replace("\r\n", "\n"));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_ReadsAndAssignsPropertiesThroughTheirAccessors()
    {
        string dir = GenerateCalc("<target language=\"CPP\" path-suffix=\"cpp\"/><target language=\"JAVA\" path-suffix=\"java\"/>");

        string cpp = File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Calc.cpp")).Replace("\r\n", "\n");
        string java = File.ReadAllText(Path.Combine(dir, "src", "outjava", "src", "main", "java", "demo", "Calc.java")).Replace("\r\n", "\n");
        Assert.Contains("\n  SetSize(count);\n  count = other->GetSize();\n  other->SetSize(GetSize());\n}\n", cpp);
        Assert.Contains("\n    SetSize(count);\n    count = other.GetSize();\n    other.SetSize(GetSize());\n  }\n", java);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Generate_AssignsPropertiesThroughTheirAccessorsByCompoundOperatorsIncrementsAndDecrements()
    {
        string dir = GenerateCalc("<target language=\"CPP\" path-suffix=\"cpp\"/><target language=\"JAVA\" path-suffix=\"java\"/>");

        string cpp = File.ReadAllText(Path.Combine(dir, "src", "outcpp", "Demo", "Calc.cpp")).Replace("\r\n", "\n");
        string java = File.ReadAllText(Path.Combine(dir, "src", "outjava", "src", "main", "java", "demo", "Calc.java")).Replace("\r\n", "\n");
        Assert.Contains("\n  SetSize(GetSize() + 3);\n  SetSize(GetSize() + 1);\n  other->SetSize(other->GetSize() - 2);\n  other->SetSize(other->GetSize() - 1);\n  count += 3;\n}\n", cpp);
        Assert.Contains("\n    SetSize(GetSize() + 3);\n    SetSize(GetSize() + 1);\n    other.SetSize(other.GetSize() - 2);\n    other.SetSize(other.GetSize() - 1);\n    count += 3;\n  }\n", java);
        Directory.Delete(dir, true);
    }
}
