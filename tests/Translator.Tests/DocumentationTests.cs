using System.IO;
using Xunit;

public class DocumentationTests
{
    private static string Emit(SymbolNode node)
    {
        var stream = new MemoryTextStream(256L);
        var code = new CodeWriter(stream, 100, "  ", FormatOptions.None);
        node.Emit(code, new ScopedSettings());
        code.Flush();
        return stream.ToString();
    }

    private static DocBlockContent Block(string text)
    {
        var inlines = new ArrayList<InlineNode2>(1);
        inlines.Add(new TextNode2(text));
        var paras = new ArrayList<ParaNode>(1);
        paras.Add(new ParaNode(inlines));
        return new DocBlockContent(paras);
    }

    [Fact]
    public void DocComment_EmitsSummaryAndParam()
    {
        var parameters = new ArrayList<ParamNode>(1);
        parameters.Add(new ParamNode(new MethodName("a"), Block("The first.")));
        string text = Emit(new DocComment(Block("Adds two numbers."), null, null, parameters));

        Assert.Equal("<summary>\n  Adds two numbers.\n</summary>\n<param name=\"a\">\n  The first.\n</param>", text.Replace("\r\n", "\n").TrimEnd());
    }

    [Fact]
    public void DocNodes_EmitNumberedListAndSeeReference()
    {
        var items = new ArrayList<DocBlockContent>(2);
        items.Add(Block("one"));
        items.Add(Block("two"));

        Assert.Equal("<list type=\"number\">\n  <item>\n    one\n  </item>\n  <item>\n    two\n  </item>\n</list>", Emit(new ListNode(items, true)).Replace("\r\n", "\n").TrimEnd());
        Assert.Equal("<see cref=\"Demo.Foo\"/>", Emit(new SeeNode(new MemberRefNode(new QualifiedName(false, "Demo", "Foo")))));
    }

    [Fact]
    public void AsciidocPageWriter_WritesOnePagePerTypeWithTitleAndDeclaration()
    {
        var foo = new ClassSymbol2();
        foo.Name.Target = "Foo";
        foo.Modifiers.Value = Modifiers.Public;
        var header = new HeaderNode();
        header.Modifiers.Target.Names.Target = (Context)"Demo";
        header.Modifiers.Target.Items.Add(foo);
        new CoreTypeRegistry().Entries.Add(header);
        DirectoryInfo folder = Directory.CreateTempSubdirectory();

        var titles = new AsciidocPageWriter(type => true).WritePages(new DeclarationBase[] { foo }, FilePath.Parse(folder.FullName));

        Assert.Equal("Foo", titles["Demo.Foo"]);
        string page = File.ReadAllText(Path.Combine(folder.FullName, "Demo.Foo.adoc")).Replace("\r\n", "\n");
        Assert.StartsWith("= Foo\n\n== Description\n", page);
        Assert.Contains("`class` `*Demo.Foo*`", page);
        folder.Delete(true);
    }

    [Fact]
    public void XmlDocFormatter_RewrapsLongSummary()
    {
        string text = "class A\n{\n    /// <summary>one two three four five six seven eight nine ten</summary>\n    void F() { }\n}";
        string result = new XmlDocFormatter().FormatFile("a.cs", text, 30);

        Assert.Contains("    /// <summary>\n    ///   one two three four\n    ///   five six seven eight\n    ///   nine ten\n    /// </summary>\n    void F() { }", result.Replace("\r\n", "\n"));
        // A formatted file ending in a newline is left unchanged.
        Assert.Null(new XmlDocFormatter().FormatFile("a.cs", result + "\n", 30));
        // Attribute values are escaped again when written.
        Assert.Contains("<see cref=\"M&lt;T>\"/>", new XmlDocFormatter().FormatFile("a.cs", "/// <summary>See <see cref=\"M&lt;T&gt;\"/> here, one two three four five</summary>", 30));
    }

    [Fact]
    public void XmlDocFormatter_LeavesFilesWithoutOrWithBrokenDocAlone()
    {
        Assert.Null(new XmlDocFormatter().FormatFile("a.cs", "class A { }", 100));
        Assert.Null(new XmlDocFormatter().FormatFile("a.cs", "class A\n{\n    /// <summary>open\n    void F() { }\n}", 100));
        // A block the formatter cannot write (CDATA) is kept as it is.
        Assert.Null(new XmlDocFormatter().FormatFile("a.cs", "class A\n{\n    /// <code><![CDATA[a < b]]></code>\n    void F() { }\n}", 100));
    }

    [Fact]
    public void DocumentationPathOptions_RequireAntoraYml()
    {
        var errors = new ErrorCollector();
        new DocumentationPathOptions().ValidateOptions(errors);

        // Only antora.yml is required; the document index and root may both be left out.
        Assert.Equal(1, errors.Count);
        Assert.Equal("PathAntoraYml", errors.GetPath(0));
    }

    [Fact]
    public void AsciidocVisitor_WritesParagraphAndEscapedListingInTableCell()
    {
        var stream = new MemoryTextStream(256L);
        var code = new CodeWriter(stream, 100, "  ", FormatOptions.None);
        var section = new SectionNode();
        var para = new ParagraphNode();
        para.Add(new TextNode { Text = "Use the option." });
        section.Add(para);
        section.Add(new MonospaceNode { Text = "a|b" });

        section.Accept(new AsciidocVisitor(code, null, null, null, null, null, true), null);
        code.Flush();

        Assert.Contains("Use the option.", stream.ToString());
        Assert.Contains("----\na\\|b\n----", stream.ToString().Replace("\r\n", "\n"));
    }

    [Fact]
    public void TextNode_ReadBackSplitsTheStoredTextIntoWords()
    {
        var stream = new MemoryDataStream(64);
        new TextNode { Text = " one  two " }.Write(0, new BinaryStream2(stream));
        stream.SwitchToRead();
        var node = (TextNode)new TextNode().Read(0, new BinaryStream2(stream));
        Assert.Equal((2, "two"), (node.WordCount, node.GetWord(1)));
    }

    [Fact]
    public void AsciidocWriter_CrossReference()
    {
        var stream = new MemoryTextStream(64L);
        var code = new CodeWriter(stream, 100, "  ", FormatOptions.None);
        new AsciidocListWriter(code).WriteCrossReference("id", "text", BlockKind.None);
        code.Flush();
        Assert.Equal("<<id,text>>", stream.ToString());
    }
}
