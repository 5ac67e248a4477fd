internal sealed class BlockTemplate
{
private string beginPrefix;

private string endPrefix;

private readonly IDeque<BlockFrame> frames;

private string placeholderPrefix;

private int position;

private readonly CharArrayBuilder output;

private readonly DocCommentParser text;

private string activeBegin;

private string activeEnd;

private string activePlaceholder;

private TextEscaper escaper;


/// <summary>
/// Updates BEGIN prefix.
/// </summary>
/// <remarks>
/// The prefix is used to tell block beginning from anything else.
/// </remarks>
public string BeginMarker
{
    set
    {
        beginPrefix = value;
    }
}

/// <summary>
/// Updates END prefix.
/// </summary>
/// <remarks>
/// The prefix is used to tell block ending from anything else.
/// </remarks>
public string EndMarker
{
    set
    {
        endPrefix = value;
    }
}

/// <summary>
/// Updates DECLARE prefix.
/// </summary>
/// <remarks>
/// The prefix is used to tell value declarations from anything else.
/// </remarks>
public string PlaceholderMarker
{
    set
    {
        placeholderPrefix = value;
    }
}

/// <summary>
/// Constructs new template.
/// </summary>
/// <param name="txt">Source text of the template.</param>
public BlockTemplate(DocCommentParser txt)
{
    text = txt;
    beginPrefix = "// BEGIN:";
    endPrefix = "// END:";
    placeholderPrefix = "$#$";
    frames = new Deque<BlockFrame>(12);
    output = new CharArrayBuilder();
    Reset();
}

/// <summary>
/// Begins processing the specified block.
/// </summary>
/// <param name="blockName">Block name.</param>
/// <returns>this</returns>
public BlockTemplate Block(string blockName)
{
    ProcessBegin(blockName, false);
    return this;
}

/// <summary>
/// Processes the remainder of the current block.
/// </summary>
public void Emit()
{
    ProcessEnd(false, false);
}

/// <summary>
/// Resets process to the starting state discarding any result obtained.
/// </summary>
public void Reset()
{
    // Markers changed after construction take effect only when Reset copies them. Until then the
    // previously copied markers stay active.
    activeBegin = beginPrefix;
    activeEnd = endPrefix;
    activePlaceholder = placeholderPrefix;
    frames.Clear();
    output.Clear();
    position = 0;
}

/// <summary>
/// Completes the current block and rewinds the processor back
/// to beginning of the current block.
/// </summary>
/// <returns>Block name.</returns>
public string RewindBlock()
{
    if(frames.Length==0)
    {
        throw NoEnclosingBlock().CreateException("Template.Rewind");
    }
    var name = frames.StackPeek().Name;
    ProcessEnd(false, true);
    return name;
}

/// <summary>
/// Completes the current block and begins it again.
/// </summary>
public void Repeat()
{
    Block(RewindBlock());
}

/// <summary>
/// Skips remainder of the current block and continues processing after its end.
/// </summary>
public void Skip()
{
    if(frames.Length==0)
    {
        throw NoEnclosingBlock().CreateException("Template.Skip");
    }
    ProcessEnd(true, false);
}

public override string ToString()
{
    return output.ToString() ?? "";
}

/// <summary>
/// Sets value of the specified variable in the current block.
/// </summary>
/// <param name="name">Name of the variable.</param>
/// <param name="value">Value of the variable.</param>
/// <param name="culture">Optional escaper.</param>
/// <returns>this</returns>
public BlockTemplate SetValue(string name, string value, TextEscaper culture=null)
{
    if(frames.Length==0)
    {
        throw NoEnclosingBlock().CreateException("Template.Value");
    }
    var variables = frames.StackPeek().Values;
    if(!variables.ContainsKey(name))
    {
        throw NoSuchValue(name).CreateException("Template.Value");
    }
    if(culture == null)
        culture = escaper;
    var escaped = value;
    if(culture != null)
    {
        escaped = culture.Escape(escaped);
    }
    variables.SetValue(name, escaped);
    return this;
}

/// <summary>
/// Writes the result to the specified file.
/// </summary>
/// <param name="path">File to write.</param>
/// <param name="encoding">Optional text encoding.</param>
public void WriteTo(FilePath path, TextEncoding encoding=null)
{
    PathExtensions.WriteAllText(path, ToString(), GetEncoding(encoding), false);
}

[HotPath]
private static TextEncoding GetEncoding(TextEncoding encoding)
{
    if(encoding == null)
        return TextEncoding.Utf8;
    return encoding;
}

private ConfigMessageFactory BadDeclaration(string why)
{
    return ConfigMessageFactory.FromMessage(TextBuilder.CreateEncoder("(#) bad block declaration: #").Append(position, 0).njh(why, null), ConfigMessageKind.Error);
}

private ConfigMessageFactory MismatchingBegin(string expected, string but)
{
    return ConfigMessageFactory.FromMessage(TextBuilder.CreateFormatter("(#) mismatching block begin: # != #").AppendValue(position, 0).Append(expected, null).njh(but, null), ConfigMessageKind.Error);
}

private ConfigMessageFactory MismatchingEnd(string expected, string but)
{
    return ConfigMessageFactory.FromMessage(TextBuilder.CreateFormatter("(#) mismatching block end: # != #").AppendValue(position, 0).Append(expected, null).njh(but, null), ConfigMessageKind.Error);
}

private ConfigMessageFactory MissingBegin(string block)
{
    return ConfigMessageFactory.FromMessage(TextBuilder.CreateEncoder("(#) missing block begin: #").Append(position, 0).njh(block, null), ConfigMessageKind.Error);
}

private ConfigMessageFactory MissingEnd(string block)
{
    return ConfigMessageFactory.FromMessage(TextBuilder.CreateEncoder("(#) missing block end: #").Append(position, 0).njh(block, null), ConfigMessageKind.Error);
}

private ConfigMessageFactory MissingValue(string variable)
{
    return ConfigMessageFactory.FromMessage(TextBuilder.CreateEncoder("(#) missing value: #").Append(position, 0).njh(variable, null), ConfigMessageKind.Error);
}

private ConfigMessageFactory NoEnclosingBlock()
{
    return ConfigMessageFactory.FromMessage(TextBuilder.CreateParser("(#) no enclosing block").njh(position, 0), ConfigMessageKind.Error);
}

private ConfigMessageFactory NoSuchValue(string variable)
{
    return ConfigMessageFactory.FromMessage(TextBuilder.CreateEncoder("(#) no such value: #").Append(position, 0).njh(variable, null), ConfigMessageKind.Error);
}

private ConfigMessageFactory UnexpectedBegin(string block)
{
    return ConfigMessageFactory.FromMessage(TextBuilder.CreateEncoder("(#) unexpected block begin: #").Append(position, 0).njh(block, null), ConfigMessageKind.Error);
}

private ConfigMessageFactory UnexpectedEnd(string block)
{
    return ConfigMessageFactory.FromMessage(TextBuilder.CreateEncoder("(#) unexpected block end: #").Append(position, 0).njh(block, null), ConfigMessageKind.Error);
}

private void ProcessBegin(string expected, bool directivesOnly)
{
    int line;
    string source;
    for(;;)
    {
        if(position>=text.LineCount)
        {
            throw MissingBegin(expected).CreateException("Template.ProcessBegin");
        }
        source = text.GetLine(line = position).Trim();
        // An END marker before the wanted BEGIN means the blocks are wrongly nested.
        if(source.StartsWith(activeEnd))
        {
            throw UnexpectedEnd(source.Substring(activeEnd.Length).Trim()).CreateException("Template.ProcessBegin");
        }
        position++;
        if(source.StartsWith(activeBegin))
        {
            break;
        }
        if(!directivesOnly)
        {
            ProcessLine(line);
        }
    }
    var directive = source.Substring(activeBegin.Length).Trim();
    int openSite;
    int closeSite;
    // A declaration must include parentheses holding the variable list, even an empty one, as in
    // "// BEGIN: Name()".
    if((openSite = directive.IndexOf("(")) < 0 || (closeSite = directive.IndexOf(")", openSite)) < 0)
    {
        throw BadDeclaration(directive).CreateException("Template.ProcessBegin");
    }
    var areas = new BlockFrame(directive.Substring(0, openSite), line);
    if(expected != null && areas.Name != expected)
    {
        throw MismatchingBegin(expected, areas.Name).CreateException("Template.ProcessBegin");
    }
    var cursor = openSite+1;
    while(cursor<closeSite)
    {
        int commaSite;
        if((commaSite = directive.IndexOf(",", cursor)) < 0)
            commaSite = closeSite;
        var variable = directive.Substring(cursor, commaSite-cursor).Trim();
        if(variable.Length>0)
        {
            // Declared variables start as null, and ProcessLine fails on any that is still null,
            // so each one must be set before its lines are emitted.
            areas.Values.SetValue(variable, null);
        }
        cursor = commaSite+1;
    }
    frames.StackPush(areas);
}

private void ProcessEnd(bool skip, bool rewind)
{
    if(frames.Length==0)
    {
        while(position<text.LineCount)
        {
            if(skip)
            {
                position++;
            }
            else
            {
                ProcessLine(position++);
            }
        }
        if(rewind)
        {
            position = 0;
        }
        return;
    }
    var areas = frames.StackPeek();
    var expected = areas.Name;
    string source;
    string directive;
    int line;
    for(;;)
    {
        if(position>=text.LineCount)
        {
            throw MissingEnd(expected).CreateException("Template.ProcessEnd");
        }
        source = text.GetLine(line = position).Trim();
        if(source.StartsWith(activeBegin))
        {
            // A nested block is pushed without emitting anything. When not skipping this is an
            // error; when skipping, the nested block is skipped whole.
            ProcessBegin(null, true);
            if(!skip)
            {
                throw UnexpectedBegin(frames.StackPeek().Name).CreateException("Template.ProcessEnd");
            }
            ProcessEnd(true, false);
            continue;
        }
        position++;
        if(source.StartsWith(activeEnd))
        {
            break;
        }
        if(!skip)
        {
            ProcessLine(line);
        }
    }
    directive = source.Substring(activeEnd.Length).Trim();
    line = 0;
    // The END name is cut at the first character that IsWhiteSpace accepts, so trailing text after the
    // name is ignored.
    while(line<directive.Length && !CharCategories.IsWhiteSpace(directive[line]))
    {
        line++;
    }
    directive = directive.Substring(0, line);
    if(directive != expected)
    {
        throw MismatchingEnd(expected, directive).CreateException("Template.ProcessEnd");
    }
    frames.StackPop();
    if(rewind)
    {
        // Rewinding returns to the BEGIN line itself, so Block(name) can parse the declaration
        // again.
        position = areas.Line;
    }
}

private void ProcessLine(int line)
{
    var source = text.GetLine(line);
    // Values are substituted from the innermost frame outward, so inner blocks override outer
    // names. A value containing a marker may be replaced again by an outer frame.
    for(var c = frames.Length-1; c>=0; c--)
    {
        foreach(MapEntry<string, string> whatWith in frames.GetAt(c).Values)
        {
            if(whatWith.pip == null)
            {
                throw MissingValue(whatWith.pio).CreateException("Template.ProcessLine");
            }
            string what = TextBuilder.CreateParser(activePlaceholder).njh(whatWith.pio, null);
            source = StringUtil.kod(source, what, whatWith.pip, 0);
        }
    }
    output.Append(source);
    output.Append("\n");
}
}

internal sealed class BlockFrame
{
/// <summary>
/// Line of the opening directive.
/// </summary>
/// <remarks>
/// Must be restored on rewind.
/// </remarks>
public readonly int Line;

/// <summary>
/// Name of the enclosed block.
/// </summary>
public readonly string Name;

/// <summary>
/// Dictionary of variables.
/// </summary>
public readonly IDictionaryBase<string, string> Values;

internal BlockFrame(string name, int mark)
{
    Line = mark;
    Name = name;
    Values = new RankedTreeMap<string, string>(StringUtil.OrdinalCompare, 12);
}
}
