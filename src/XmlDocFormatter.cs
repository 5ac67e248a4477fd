/*
 * Rewraps the /// documentation blocks of C# source text to a column width. FormatFile joins each
 * run of doc lines without their slashes and hands it to FormatComment. FormatComment parses the
 * content as XML under a synthetic root and lays it out through a DocCommentWriter whose lines
 * start with the block's margin and "/// ". ProcessChildNodes walks the tree, and the predicate
 * methods decide per element name how each element is laid out. The writer's snapshots let an
 * overflowing layout be retried. Blocks that cannot be parsed are copied through unchanged.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;

/// <summary>
///     Used to format the xml documentation blocks of a source file.
/// </summary>
internal sealed partial class XmlDocFormatter
{
    public static readonly LogChannel Log = LogFactory.GetChannel("CodeX.Framework.Tools.XmlDocFormatter");

    /// <summary>
    /// IndentChar and IndentSize set the nesting inside expanded elements, with two spaces by
    /// default; the margin prefix built in FormatElement always uses spaces.
    /// </summary>
    public char IndentChar { get; set; }
    public int IndentSize { get; set; }

    public XmlDocFormatter()
    {
        IndentChar = ' ';
        IndentSize = 2;
    }

    /// <summary>
    /// Rewraps every /// block in the text to the width; returns null when the result equals the
    /// input after trimming, so callers can skip writing.
    /// </summary>
    public string FormatFile(string fileid, string text, int width = 100)
    {
        // The untouched input, kept for the final comparison.
        string tokenid = text;

        // use '\n' as line separator for convenience
        text = text.Replace("\r\n", "\n");
        text = text.Replace("\r", "\n");

        // split all lines and process each doc block
        string[] lines = text.Split('\n');
        StringBuilder formattedDoc = new StringBuilder();
        // index is the next input line not yet copied. Lines before a doc block are copied only
        // after that block has been handled, by whichever path handles it.
        int index = 0;
        int i;
        for (i = 0; i < lines.Length; ++i)
        {
            // Trimming lets indented /// lines count as doc lines.
            string line = lines[i].Trim();
            if (IsXmlDocLine(line))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(GetInnerContent(line));

                // find all consecutive doc lines, record their max start index, concatenate
                int startIndex = lines[i].IndexOf(@"///") + 4;
                int j;
                for (j = i + 1; j < lines.Length; ++j)
                {
                    string line2 = lines[j].Trim();
                    if (!IsXmlDocLine(line2))
                    {
                        // last line of doc block, process it
                        break;
                    }

                    // Example: "    /// text" has "///" at 4, so startIndex is 8, and
                    // FormatElement builds a prefix of four spaces plus "/// ". Lines indented
                    // differently take the largest value.
                    startIndex = Math.Max(startIndex, lines[j].IndexOf(@"///") + 4);
                    sb.Append("\n");
                    sb.Append(GetInnerContent(line2));
                }

                try
                {
                    string fline;
                    try
                    {
                        // If this parse throws XmlException, the inner catch tries again with each
                        // doubled quote collapsed to one and every quote in the result doubled
                        // afterwards. When that also throws, the outer catch takes over.
                        fline = FormatComment(sb.ToString(), startIndex, width);

                        while (index < i)
                        {
                            formattedDoc.Append(lines[index++]);
                            formattedDoc.AppendLine();
                        }
                    }
                    catch (XmlException)
                    {
                        // Occurs when doc block contains missing, extra or invalid xml tags
                        fline = FormatComment(sb.ToString().Replace("\"\"", "\""), startIndex, width).Replace("\"", "\"\"");

                        // If that didn't work, an exception is thrown to to be caught below

                        // Copy over any text prior to this XML doc block
                        while (index < i)
                        {
                            formattedDoc.Append(lines[index++]);
                            formattedDoc.AppendLine();
                        }
                    }

                    // Copy over the XML doc block with formatting
                    formattedDoc.Append(fline);
                    formattedDoc.AppendLine();

                    // Move our scanning index to the end of this doc block
                    index = j;
                }
                catch (XmlException)
                {
                    if (Logger.mpd(Log))
                    {
                        Logger.mpd(Log,
                            $"Ignoring bad XmlDoc block in file {Path.GetFileName(fileid)} at line {i + 1} ({Path.GetDirectoryName(fileid)})");
                    }

                    // index is still at or before i here, so this copies the lines before the
                    // block and then the block itself, unchanged.
                    while (index < j)
                    {
                        formattedDoc.Append(lines[index++]);
                        formattedDoc.AppendLine();
                    }
                }

                // continue after doc block
                i = j - 1;
            }
        }

        // After the loop i equals lines.Length, so every line after the last block is copied.
        while (index < i)
        {
            formattedDoc.Append(lines[index++]);
            formattedDoc.AppendLine();
        }

        // clean up
        text = formattedDoc.ToString().Trim();
        // Compares with the original text, both trimmed and with line endings normalized, so only
        // content changes count as formatting.
        if (text.Replace("\r\n", "\n") == tokenid.Replace("\r\n", "\n").Replace("\r", "\n").Trim()) return null;

        if (Logger.ReportError(Log)) Logger.ReportError(Log, $"Formatted XmlDoc blocks in file: {fileid}");
        return text;
    }

    /// <summary>
    /// The content is wrapped in a synthetic root so that several top-level elements or bare text
    /// parse as one document. Malformed content throws XmlException. Whitespace-only text nodes,
    /// comments and processing instructions are dropped while reading.
    /// </summary>
    public string FormatComment(string xml, int margin, int width)
    {
        // XmlReader settings.
        XmlReaderSettings xmlReaderSettings = new XmlReaderSettings
        {
            CheckCharacters = true,
            CloseInput = true,
            DtdProcessing = DtdProcessing.Ignore,
            IgnoreComments = true,
            IgnoreProcessingInstructions = true,
            IgnoreWhitespace = true,
            ValidationFlags = XmlSchemaValidationFlags.None,
        };

        // Load xml.
        XmlDocument xmlDocument;
        using (XmlReader xmlReader = XmlReader.Create(new StringReader($"<root>{xml}</root>"), xmlReaderSettings))
        {
            xmlDocument = new XmlDocument();
            xmlDocument.PreserveWhitespace = false;

            xmlDocument.Load(xmlReader);
        }


        // Return formatted xml.
        return FormatElement(xmlDocument.DocumentElement, margin, width);
    }

    private static void WriteEndElement(XmlElement xmlElement, DocCommentWriter document)
    {
        document.Write(@"</");
        document.Write(xmlElement.Name);
        document.Write(@">");
    }

    /// <summary>
    /// Returns true when "&gt;" was written and children and an end tag must follow, and false when
    /// the element was closed with "/&gt;". closeElement forces the open form, so an empty expanded
    /// element such as &lt;summary/&gt; is written with an opening tag and an end tag. Attribute
    /// values are escaped with GetReplacedString.
    /// </summary>
    private static bool WriteStartElement(XmlElement xmlElement, DocCommentWriter document, bool closeElement = false)
    {
        // Write tag.
        if (IsSpacedByNewlineOnlyIfNotAtLineStart(xmlElement))
        {
            document.Write(@" ");
        }
        document.Write(@"<");
        document.Write(xmlElement.Name);

        // Write attributes.
        foreach (XmlAttribute xmlAttribute in xmlElement.Attributes)
        {
            document.Write(@" ");
            document.Write(xmlAttribute.Name);
            document.Write(@"=""");
            document.Write(GetReplacedString(xmlAttribute.Value, false));
            document.Write(@"""");
        }

        if (xmlElement.ChildNodes.Count == 0 && !closeElement)
        {
            document.Write(@"/>");
            return false;
        }

        document.Write(@">");
        return true;
    }

    /// <summary>
    /// Drops "///" and at most one whitespace character after it: "/// a" gives "a", "///  a" gives
    /// " a", and "///a" gives "a".
    /// </summary>
    private static string GetInnerContent(string line)
    {
        line = line.Substring(line.Length > 3 && char.IsWhiteSpace(line[3]) ? 4 : 3);
        return line;
    }

    /// <summary>
    /// &amp; is replaced first so that the &amp; in the later &amp;lt; and &amp;gt; is not escaped
    /// again. Example: "a&lt;b&amp;c" becomes "a&amp;lt;b&amp;amp;c".
    /// </summary>
    private static string GetReplacedString(string str, bool extra)
    {
        str = str.Replace(@"&", @"&amp;");
        str = str.Replace(@"<", @"&lt;");
        str = str.Replace(@"]]>", @"]]&gt;");

        if (extra)
        {
            str = str.Replace(@"&quot;", @"""");
        }
        return str;
    }

    /// <summary>
    /// Walks the children in order and recurses into elements. Layout decisions rest on the
    /// element-name predicates below and on the writer's snapshots.
    /// </summary>
    private static void ProcessChildNodes(DocCommentWriter document, XmlElement xmlElement)
    {
        // Process child nodes.
        foreach (XmlNode xmlNode in xmlElement.ChildNodes)
        {
            // Process child nodes by type.
            switch (xmlNode)
            {
                case XmlElement element:
                {
                    // Block level elements start on a new line.
                    if (!document.AtLineStart && IsBlockLevelElement(element))
                    {
                        document.NewLine();
                    }

                    bool expandElement = IsExpandedElements(element);
                    if (IsInlineElement(element.Name))
                    {
                        // Inline element, only its content is written.
                        ProcessChildNodes(document, element);
                    }
                    else
                    {
                        // Remember the state to write the element again if it does not fit.
                        document.PushState();

                        // An element with content is first written whole on the current line. Only
                        // when CanBreakBefore then reports an overflow or a wrap is the snapshot
                        // restored and the element laid out again.
                        if (WriteStartElement(element, document, expandElement))
                        {
                            if (!expandElement)
                            {
                                bool needNewLineAfterElement = IsNewLineAfterOpeningTagAllowed(element);
                                // For these names a pending space is marked after the opening tag,
                                // and trailing space is trimmed before the end tag.
                                if (needNewLineAfterElement)
                                {
                                    document.MarkSpace();
                                }

                                ProcessChildNodes(document, element);

                                if (needNewLineAfterElement)
                                {
                                    document.TrimTrailingSpace();
                                }

                                WriteEndElement(element, document);

                                // Element does not fit, write it again from the saved state.
                                if (document.CanBreakBefore())
                                {
                                    // Example with IndentSize 2: a <param name="x">long
                                    // text</param> that does not fit ends up with its opening tag
                                    // on its own line, the text on the following lines indented by
                                    // 2, and </param> on a line of its own. This happens because
                                    // expandElement is set and the block below runs.
                                    document.RestoreState();

                                    if (needNewLineAfterElement)
                                    {
                                        if (!document.AtLineStart)
                                        {
                                            document.NewLine();
                                        }

                                        WriteStartElement(element, document);
                                        expandElement = true;
                                    }
                                    else
                                    {
                                        // Only <c> moves to a new line before being written again;
                                        // other elements restart at the same place and rely on
                                        // their words wrapping.
                                        if (CanElementPrecedeSpace(element) && !document.AtLineStart)
                                        {
                                            document.NewLine();
                                        }

                                        WriteStartElement(element, document);
                                        ProcessChildNodes(document, element);
                                        WriteEndElement(element, document);
                                    }
                                }
                                else
                                {
                                    document.DiscardState();
                                }
                            }
                            else
                            {
                                // Expanded elements were written in their open form and are never
                                // checked for fit, so the snapshot is simply dropped.
                                document.DiscardState();
                            }

                            // Expanded elements get their content indented on separate lines.
                            if (expandElement)
                            {
                                document.Indent();
                                ProcessChildNodes(document, element);
                                document.Outdent();
                                WriteEndElement(element, document);

                                // A line break follows the end tag unless this is the parent's
                                // last child; in that case the parent's Outdent places the break.
                                if (xmlElement.LastChild != element)
                                {
                                    document.NewLine();
                                }
                            }
                        }
                        else
                        {
                            // Empty element does not fit, write it again on a new line.
                            if (document.CanBreakBefore())
                            {
                                // An empty element that does not fit is rewritten on a fresh line,
                                // and WriteStartElement closes it with "/>" again because it still
                                // has no children.
                                document.RestoreState();

                                if (!document.AtLineStart)
                                {
                                    document.NewLine();
                                }

                                WriteStartElement(element, document);
                            }
                            else
                            {
                                document.DiscardState();
                            }

                            // New line if it is possible to split.
                            if (expandElement || (IsElementSplittable(element) && !document.AtLineStart && xmlElement.LastChild != element))
                            {
                                // After a self-closed br or seealso that is neither at a line
                                // start nor the last child, output continues on a new line.
                                document.NewLine();
                            }
                        }
                    }

                    break;
                }
                case XmlText xmlText:
                {
                    // Code block indentation.
                    bool preserveWhitesSpace = xmlElement.Name == @"code";

                    // Get text.
                    string text = xmlText.InnerText;
                    // Text of a code element. preserveWhitesSpace is always true in this branch
                    // and always false in the word branch below. Write keeps the line structure
                    // while removing leading whitespace up to the current indent width.
                    if (IsCodeIndentContent(xmlElement))
                    {
                        // Process code block.
                        document.Write(GetReplacedString(GetReplacedString(text, ". ", ".   "), preserveWhitesSpace));
                    }
                    else
                    {
                        // Discard all but a single leading space, if present.
                        char[] space = { ' ', '\r', '\n' };
                        string str;
                        // Only spaces, CR and LF count here. A leading run of them becomes a
                        // single space, and tabs stay part of the words.
                        if ((str = text.TrimStart(space)) != text)
                        {
                            text = str;
                            document.Write(@" ");
                        }

                        // Discard all but a single trailing space, if present.
                        bool leadingSpace;
                        // leadingSpace is set when the text ends in such a run; one space is then
                        // written after the last word.
                        if ((str = text.TrimEnd(space)) != text)
                        {
                            text = str;
                            leadingSpace = true;
                        }
                        else
                        {
                            leadingSpace = false;
                        }

                        // Split text to words.
                        string[] words = text.Split(space, StringSplitOptions.RemoveEmptyEntries);
                        // For every word after the first, CanBreakBefore counts the separating
                        // space. Example: width 40, column 38 not ending in space and the word
                        // "end" leave 1 free column; the overflow "nd" is not closing punctuation,
                        // so a new line starts instead of a space.
                        for (int i = 0; i < words.Length; i++)
                        {
                            // Escape the word.
                            string content = GetReplacedString(words[i], preserveWhitesSpace);

                            // Next line.
                            if (document.CanBreakBefore(i > 0, content))
                            {
                                if (!document.AtLineStart)
                                {
                                    document.NewLine();
                                }
                            }
                            else if (i > 0)
                            {
                                // Space it.
                                document.Write(@" ");
                            }

                            // Write.
                            document.Write(content);
                        }

                        // Add separating space after next direct text.
                        if (leadingSpace)
                        {
                            document.Write(@" ");
                        }
                    }

                    break;
                }
                default:
                    // Nodes other than elements and text, such as CDATA sections, throw here, and
                    // FormatFile leaves the block unchanged once its retry fails as well.
                    throw new XmlException($"Unknown XML node: {xmlNode}");
            }
        }
    }

    /// <summary>
    /// A trimmed line is a doc line only when it starts with exactly three slashes: "/// a"
    /// qualifies, and "//// a" does not.
    /// </summary>
    private static bool IsXmlDocLine(string line)
    {
        // check for first xml doc line
        if (!line.StartsWith(@"///"))
        {
            return false;
        }

        if (line.Length > 3 && line[3] == '/')
        {
            return false;
        }

        // OK, this is xml doc line
        // we found first line of doc block
        return true;
    }

    #region convenent methods

    private static bool IsCodeIndentContent(XmlElement xmlElement)
    {
        return xmlElement.Name == @"code";
    }

    private static bool IsElementSplittable(XmlElement xmlElement)
    {
        string name = xmlElement.Name;
        return name == @"br" || name == @"seealso";
    }

    private static bool IsBlockLevelElement(XmlElement xmlElement)
    {
        switch (xmlElement.Name)
        {
            case @"code":
            case @"item":
            case @"list":
            case @"para":
            case @"exception":
            case @"typeparam":
            case @"param":
            case @"value":
            case @"returns":
            case @"seealso":
            case @"summary":
            {
                return true;
            }
            default:
            {
                return false;
            }
        }
    }

    private static bool CanElementPrecedeSpace(XmlElement xmlElement)
    {
        switch (xmlElement.Name)
        {
            case @"c":
            {
                return true;
            }
            default:
            {
                return false;
            }
        }
    }

    private static bool IsInlineElement(string name)
    {
        switch (name)
        {
            case @"b":
            case @"i":
            {
                return true;
            }
            default:
            {
                return false;
            }
        }
    }

    private static bool IsSpacedByNewlineOnlyIfNotAtLineStart(XmlElement xmlElement)
    {
        switch (xmlElement.Name)
        {
            case @"br":
            {
                return true;
            }
            default:
            {
                return false;
            }
        }
    }

    /// <summary>
    /// These elements always get their content on indented lines between tags on lines of their
    /// own, whether or not they would fit.
    /// </summary>
    private static bool IsExpandedElements(XmlElement xmlElement)
    {
        if (IsCodeIndentContent(xmlElement))
        {
            return true;
        }

        switch (xmlElement.Name)
        {
            case @"summary":
            case @"remarks":
            case @"list":
            case @"example":
            {
                return true;
            }
            default:
            {
                return false;
            }
        }
    }

    /// <summary>
    /// For these names, content that does not fit moves below the opening tag instead of wrapping
    /// after it.
    /// </summary>
    private static bool IsNewLineAfterOpeningTagAllowed(XmlElement xmlElement)
    {
        switch (xmlElement.Name)
        {
            case @"item":
            case @"para":
            case @"param":
            case @"value":
            case @"typeparam":
            case @"exception":
            case @"returns":
            case @"seealso":
            {
                return true;
            }
            default:
            {
                return false;
            }
        }
    }

    #endregion

    private string FormatElement(XmlElement xmlElement, int margin, int width)
    {
        // margin counts the columns up to the text after "/// ", so the prefix reproduces that
        // column, and a margin below 4 makes the string constructor throw. Width covers the whole
        // line including the prefix, so width 100 and margin 8 leave 92 columns of text.
        using (DocCommentWriter document = new DocCommentWriter(width, IndentChar, IndentSize, 0, new string(' ', margin - 4) + "/// "))
        {
            ProcessChildNodes(document, xmlElement);
            return document.ToString();
        }
    }
}
