/*
 * Turns a tree of content nodes into Asciidoc text, one visit method per node kind. Block
 * structure such as paragraphs, sections, list items, separators and nested blocks goes through
 * `writer`, while link, image and heading markup is appended directly to `output`. Container nodes
 * recurse through VisitChildren with `lastToken`, and each child compares its argument to
 * `lastToken` to pass an is-last flag to the writer's end and write calls. Config references
 * become cross references into `cfg/`, and relative file links become cross references into `doc/`
 * with an `.adoc` extension. Images are also copied into the image output directory.
 */
using System;

/// <summary>
/// Writes content trees as Asciidoc text.
/// </summary>
internal sealed partial class AsciidocVisitor : DisposableBase, IListVisitor, IContentVisitor
{
    #region Constructors
    /// <summary>
    /// `listToken` and `lastToken` are new, empty objects that are only ever compared by reference,
    /// so no real argument value can be mistaken for them.
    /// </summary>
    static AsciidocVisitor()
    {
        listToken = new object();
        lastToken = new object();
        // VisitLink uses this category to log warnings when a config link cannot be resolved.
        logCategory = LogFactory.GetCategory("CodeX.Framework.Generator.Asciidoc.TextDocumentContent");
    }
    #endregion // Constructors

    #region Methods

    #region WriteDocumentLink
    /// <summary>
    /// Writes a cross reference to the specified member.
    /// </summary>
    public void WriteDocumentLink(NamedMember member)
    {
        // Builds `xref:cfg/<TypeName>.adoc#<Name>`, then the bracketed link text made of the
        // type's description, a dot and the member name; for example, member Size on type Panel
        // gives the target `xref:cfg/Panel.adoc#Size`.
        output
            .Append("xref:cfg/", false)
            .Append(member.ExplicitType.TypeName, false)
            .Append(".adoc", false)
            .Append("#", false)
            .Append(member.Name, false)
            .AppendOpenBracket()
            .Append(member.ExplicitType.Describe(null, null), false)
            .AppendDot()
            .Append(member.Name, false)
            .AppendCloseBracket();
    }
    #endregion // WriteDocumentLink

    #region WriteTypeLink
    /// <summary>
    /// Writes a cross reference to the specified type, or its plain name.
    /// </summary>
    public void WriteTypeLink(ConfigType type)
    {
        // Unwraps composite types down to their element type, adding one "[]" per level; for
        // example, an array of arrays of Int ends with current = Int and suffix "[][]".
        var current = type;
        var suffix = "";
        while (current.IsComposite)
        {
            current = current.AsArray().ElementType;
            suffix += "[]";
        }

        // Plain types that are not value enums get no page of their own, so they are written as
        // name plus suffix with no link; plain value enums fall through and get a link.
        if (current.IsPlain)
        {
            if (!current.IsValueEnum)
            {
                output
                    .Append(current.TypeName, false)
                    .Append(suffix, false);
                return;
            }
        }

        // Links to the page of the innermost element type, not to the array type.
        output
            .Append("xref:cfg/", false)
            .Append(current.TypeName, false)
            .Append(".adoc", false)
            .AppendOpenBracket();

        // Link text is written only when there was array nesting, as the description plus the
        // suffix; a non-array type gets empty brackets.
        if (suffix.Length > 0)
        {
            output
                .Append(current.Describe(null, null), false)
                .Append(suffix, false);
        }

        output.AppendCloseBracket();
    }
    #endregion // WriteTypeLink

    #region Operations



    /// <summary>
    /// Writes the specified literal.
    /// </summary>
    public void VisitLiteral(LiteralNode literal, object argument)
    {
        // Literal text is passed through without Escape, unlike text and monospace nodes.
        writer.WriteLiteral(literal.Text);
    }



    /// <summary>
    /// Writes the specified separator.
    /// </summary>
    public void VisitSeparator(SeparatorNode separator, object argument)
    {
        writer.WriteSeparator(argument == lastToken);
    }



    /// <summary>
    /// Writes the specified image and copies its file to the output directory.
    /// </summary>
    public void VisitImage(ImageContentNode image, object argument)
    {
        // The image markup is appended after a block with BlockKind.None has been started.
        writer.BeginBlock(BlockKind.None);

        output
            .Append("image:", false);

        // A non-null argument other than lastToken turns "image:" into "image::", the block image
        // form; VisitParagraph passes "" for a paragraph holding a single image.
        if (argument != null && argument != lastToken)
            output.Append(":", false);

        // The image source is resolved against `imageSourceBase` and canonicalized, then made
        // relative to `imageRoot`; that relative path is used both in the markup and as the copy
        // destination.
        var sourcePath = FilePath.Parse(
            image.Source)
            .Combine(imageSourceBase)
            .Canonical;

        var relativePath = PathExtensions.MakeRelative(
            sourcePath,
            imageRoot, false, true);

        // Backslashes become forward slashes so the emitted path is the same on every platform;
        // the trailing "[]" gives the image no attributes.
        output.Append("doc/", false);
        output.Append(relativePath.ToString().Replace("\\", "/"), false);
        output.Append("[]", false);

        // Copies the source image to the same relative path under `imageOutputDirectory`, creating
        // the parent directory first.
        PathExtensions.CopyFileTo(
            sourcePath,
            PathExtensions.CreateParentDirectory(relativePath.Combine(imageOutputDirectory)));
    }



    /// <summary>
    /// Writes the specified link.
    /// </summary>
    public void VisitLink(LinkNode link, object argument)
    {
        // The text is escaped once here and reused by every branch, except config links that
        // resolve to a declaration, which write their own text.
        var linkText = Escape(link.Text);

        var address = link.Address;

        BlockKind kind = link.Kind;

        // External links go to the writer whole, without a BeginBlock call.
        if (link.IsExternal)
        {
            writer.WriteLink(address, linkText, kind);
            return;
        }

        writer.BeginBlock(kind);

        FilePath target;

        // Config references are resolved by name: a type goes to WriteTypeLink, a named member
        // goes to WriteDocumentLink, and anything else is logged and then handled as a path below.
        if (link.IsConfigReference)
        {
            var declaration = SyntaxNode.FindDeclaration(address);

            if (declaration is ConfigType configType)
            {
                WriteTypeLink(configType);
                return;
            }

            if (declaration is NamedMember)
            {
                WriteDocumentLink((NamedMember)declaration);
                return;
            }

            if (Logger.IsWarningEnabled(logCategory))
            {
                Logger.Warning(logCategory, string.Format("Bad config link: {0} / {1} / {2}", address, linkText, declaration));
            }
        }

        // TryParse can return null, so unparsable and absolute addresses skip this branch; for
        // example, a relative "setup.md" resolves against `documentSourceBase`, is made relative
        // to `documentRoot` and is written as `xref:doc/.../setup.adoc[text]`.
        target = FilePath.TryParse(address);

        if (target != null && target.IsRelative)
        {
            target = PathExtensions.MakeRelative(
                target.Combine(documentSourceBase).Canonical, documentRoot, false, true)
                .TrimExtension('.').AppendText(".adoc");

            output
                .Append("xref:doc/", false)
                .Append(target.ToString().Replace("\\", "/"), false)
                .Append("[", false)
                .Append(linkText, false)
                .Append("]", false);
            return;
        }

        // Any remaining address is written as is, followed by the bracketed link text.
        output
            .Append(address, false)
            .AppendOpenBracket()
            .Append(linkText, false)
            .AppendCloseBracket();
    }



    /// <summary>
    /// Writes the specified section.
    /// </summary>
    public void VisitSection(SectionNode section, object argument)
    {
        // Children see `lastToken`, and this section's own is-last flag is decided by its caller's
        // argument.
        writer.BeginSection();

        section.VisitChildren(this, null, lastToken, null);

        writer.EndSection(argument == lastToken);
    }



    /// <summary>
    /// Writes the specified list item.
    /// </summary>
    public void VisitListItem(ListItemNode item, object argument)
    {
        // Children of a list item receive `listToken` as well as `lastToken`.
        writer.BeginListItem(item.Kind == ListKind.Ordered);

        item.VisitChildren(this, listToken, lastToken, null);

        writer.EndListItem(argument == lastToken);
    }



    /// <summary>
    /// Writes the specified paragraph, a heading or a lone image.
    /// </summary>
    public void VisitParagraph(ParagraphNode paragraph, object argument)
    {
        // The try/finally makes sure EndParagraph is called on every path, including the early
        // returns for a lone image and a plain paragraph.
        writer.BeginParagraph();

        try
        {
            // A paragraph with blank inline text is rendered as a block image only if it holds
            // exactly one image, with any other items being text nodes; for example, [Text " ",
            // Image] qualifies, but [Image, Image] and [Image, Link] do not.
            if (InlineText.GetText(paragraph).Trim().Length == 0)
            {
                ImageContentNode singleImage = null;

                for (var index = 0; index < paragraph.Items.Length; index++)
                {
                    var item = paragraph.Items.Get(index);

                    if (item is ImageContentNode)
                    {
                        if (singleImage != null)
                        {
                            singleImage = null;
                            break;
                        }

                        singleImage = (ImageContentNode)item;
                    }
                    else if (item is TextNode)
                    {
                    }
                    else
                    {
                        singleImage = null;
                        break;
                    }
                }

                if (singleImage != null)
                {
                    // Passing "" (not null and not `lastToken`) makes VisitImage write the block
                    // form "image::".
                    singleImage.Accept(this, "");
                    return;
                }
            }

            if (paragraph.Level == HeadingLevel.Paragraph)
            {
                paragraph.VisitChildren(this, null, lastToken, null);
                return;
            }

            // Header1 gets "== " and Header2 gets "=== "; other heading levels get no prefix but
            // still have their text written.
            switch (paragraph.Level)
            {
                case HeadingLevel.Header1: output.Append("== ", false); break;
                case HeadingLevel.Header2: output.Append("=== ", false); break;
            }

            // Heading text is the paragraph's flattened inline text, written unescaped, so child
            // formatting is not rendered.
            output.Append(InlineText.GetText(paragraph), false);
        }
        finally
        {
            writer.EndParagraph(argument == lastToken);
        }
    }



    /// <summary>
    /// Writes the specified line break.
    /// </summary>
    public void VisitLineBreak(LineBreakNode lineBreak, object argument)
    {
        writer.WriteLineBreak(argument == lastToken);
    }



    /// <summary>
    /// Writes the specified monospace text.
    /// </summary>
    public void VisitMonospace(MonospaceNode monospace, object argument)
    {
        // Monospace text is escaped, and the is-last flag is passed along with it.
        writer.WriteMonospace(
            Escape(monospace.Text),
            argument == lastToken,
            null);
    }



    /// <summary>
    /// Writes the specified quote.
    /// </summary>
    public void VisitQuote(QuoteNode quote, object argument)
    {
        // Quotes, sidebars and examples all open a nested block and visit their children with
        // `lastToken`; none of them makes an end call here.
        writer.BeginNested();

        quote.VisitChildren(this, null, lastToken, null);
    }



    /// <summary>
    /// Writes the specified text.
    /// </summary>
    public void VisitText(TextNode text, object argument)
    {
        // Escaped text is passed together with its style and flags.
        writer.WriteText(Escape(text.Text), text.Style, text.Flags);
    }



    /// <summary>
    /// Writes the specified sidebar.
    /// </summary>
    public void VisitSidebar(SidebarNode sidebar, object argument)
    {
        writer.BeginNested();

        sidebar.VisitChildren(this, null, lastToken, null);
    }




    /// <summary>
    /// Writes the specified example.
    /// </summary>
    public void VisitExample(ExampleNode example, object argument)
    {
        writer.BeginNested();

        example.VisitChildren(this, null, lastToken, null);
    }
    #endregion // Operations

    #endregion // Methods

    #region Base overrides
    /// <summary>
    /// `output` is disposed, while `writer` is only dropped, not disposed, before the base release
    /// runs.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (output != null)
        {
            output.Dispose();
            output = null;
        }

        writer = null;

        base.ReleaseResources();
    }

    /// <summary>
    /// When `escapePipes` is set, each "|" becomes "\|"; for example, "a|b" is written as "a\|b".
    /// </summary>
    private string Escape(string text)
    {
        if (escapePipes)
        {
            return text.Replace("|", "\\|");
        }

        return text;
    }
    #endregion // Base overrides
}
