/*
 * Compiles a message pattern with numbered placeholders into a flat integer program plus a string
 * table, then replays that program to produce text. Compile runs the grammar from CreateGrammar.
 * Its node callbacks share "commands", "arguments" and "count" entries in the ScopedSettings that
 * BuildLabel creates, so BuildLabel sets them up before the nested builders run and reads the
 * results after its children finish. Render walks program and texts in step, using argument text
 * and counts supplied by LabelSession.
 */
#pragma warning disable CS0108, CS1591

[Singleton]
internal sealed class Label
{
/// <summary>
/// Literal text and choice alternatives in the order the builders added them; a null entry stands
/// for '#' and is replaced by the tag's argument value during rendering.
/// </summary>
private readonly string[] texts;

private readonly string pattern;

/// <summary>
/// Opcode 1 emits the next text and opcode 2 is followed by an argument index. Opcodes 3, 4 and 5
/// are followed by the alternative count, one size per alternative, then the argument index. "{0}"
/// compiles to [2, 0].
/// </summary>
private readonly int[] program;

/// <summary>
/// One more than the highest placeholder index; LabelSession uses it to size its value and count
/// arrays.
/// </summary>
internal readonly int ArgCount;

/// <summary>
/// Begins message formatting.
/// </summary>
public LabelSession Session => new LabelSession(this, ArgCount);

/// <summary>
/// Parses the specified format pattern.
/// </summary>
/// <param name="format">A format pattern.</param>
/// <returns>Message format instance.</returns>
public static Label Compile(string format)
=> (Label) ParserExtensions.ParseToObject(Parser.GetInstance().GetStartSymbol(), format);

public override string ToString() => pattern;

private Label(string format, int count, int[] commands, string[] strings)
{
    pattern = format;
    ArgCount = count;
    program = commands;
    texts = strings;
}

private static object BuildArgument(SourceText source, NameSyntax expression, ScopedSettings settings)
{
    for(var i=0; i<expression.ChildCount; i++)
    {
        expression.GetChild(i).Evaluate(source, settings);
    }
    return null;
}

/// <summary>
/// Writes the alternative count, then for each ARG child the number of strings it added, measured
/// by how much arguments grew. "a#|b" gives [2, 2, 1], so "{0&gt;a#|b}" becomes [3, 2, 2, 1, 0]
/// once BuildChoice and BuildTag add their parts.
/// </summary>
private static void AppendArguments(SourceText source, NameSyntax expression, ScopedSettings settings, IIndexedList<string> arguments, IIndexedList<int> commands)
{
    commands.Add(expression.ChildCount);
    var before = arguments.Length;
    for(var i=0; i<expression.ChildCount; i++)
    {
        expression.GetChild(i).Evaluate(source, settings);
        var after = arguments.Length;
        commands.Add(after - before);
        before = after;
    }
}

private static object BuildChoice(SourceText source, NameSyntax expression, ScopedSettings settings)
{
    var commands = (IIndexedList<int>) settings.Find("commands");
    var arguments = (IIndexedList<string>) settings.Find("arguments");
    commands.Add(3);
    AppendArguments(source, expression, settings, arguments, commands);
    return null;
}

private static object BuildPlural(SourceText source, NameSyntax expression, ScopedSettings settings)
{
    var commands = (IIndexedList<int>) settings.Find("commands");
    var arguments = (IIndexedList<string>) settings.Find("arguments");
    commands.Add(4);
    AppendArguments(source, expression, settings, arguments, commands);
    return null;
}

private static object BuildSingular(SourceText source, NameSyntax expression, ScopedSettings settings)
{
    var commands = (IIndexedList<int>) settings.Find("commands");
    var arguments = (IIndexedList<string>) settings.Find("arguments");
    commands.Add(5);
    AppendArguments(source, expression, settings, arguments, commands);
    return null;
}

private static object BuildLabel(SourceText source, NameSyntax expression, ScopedSettings settings)
{
    IIndexedList<int> commands = new ArrayList<int>(12);
    IIndexedList<string> arguments = new ArrayList<string>(12);
    settings.Set("commands", commands);
    settings.Set("arguments", arguments);
    for(var i=0; i<expression.ChildCount; i++)
    {
        expression.GetChild(i).Evaluate(source, settings);
    }
    // count stays 0 when the pattern has no tags.
    return new Label(expression.GetText(source), settings.GetInt("count", 0), commands.__n42825cb2f8ce69d3fd913986(), arguments.__n42825cb2f8ce69d3fd913986());
}

private static object BuildString(SourceText source, NameSyntax expression, ScopedSettings settings)
{
    var arguments = (IIndexedList<string>) settings.Find("arguments");
    string value = expression.GetText(source);
    // Escapes are undone in this order before the alternative text is stored.
    value = StringUtil.kod(value, "\\#", "#", 0);
    value = StringUtil.kod(value, "\\}", "}", 0);
    value = StringUtil.kod(value, "\\|", "|", 0);
    value = StringUtil.kod(value, "\\\\", "\\", 0);
    arguments.Add(value);
    return null;
}

private static object BuildTag(SourceText source, NameSyntax expression, ScopedSettings settings)
{
    var commands = (IIndexedList<int>) settings.Find("commands");
    var index = (int) NumberParser.ParseInteger(expression.Head.GetText(source), 0);
    // count keeps the highest index plus one, so "{2}{0}" yields 3 whatever the order of the tags.
    settings.SetInt("count", MathUtil.Max(index + 1, settings.GetInt("count", 0)));
    NameSyntax choice;
    // A choice expression's builder writes the opcode and sizes first, so the index written below
    // always ends the command, where Render expects it.
    if((choice = expression.Second) != null)
    {
        choice.Evaluate(source, settings);
    }
    else
    {
        commands.Add(2);
    }
    commands.Add(index);
    return null;
}

private static object BuildText(SourceText source, NameSyntax expression, ScopedSettings settings)
{
    var commands = (IIndexedList<int>) settings.Find("commands");
    var arguments = (IIndexedList<string>) settings.Find("arguments");
    commands.Add(1);
    arguments.Add(StringUtil.kod(expression.GetText(source), "{{", "{", 0));
    return null;
}

private static object BuildValue(SourceText source, NameSyntax expression, ScopedSettings settings)
{
    var arguments = (IIndexedList<string>) settings.Find("arguments");
    // The null marks '#'; Render substitutes the tag's argument value for it.
    arguments.Add(null);
    return null;
}

private static Label CreateDefault()
{
    // The same program that compiling "{0}" produces, built without running the parser.
    int[] commands = new int[2]; commands[0] = 2; commands[1] = 0;
    string[] strings = new string[0];
    return new Label("{0}", 1, commands, strings);
}

[Configure]
private static Grammar CreateGrammar() => Grammar.Create(
        "\r\n" +
        "char          := ]}#\\\\|[ | '\\\\' [}#\\\\|] ;\n" +
        "text-char     := '{{' | ]{[ ;\n" +
        "!argument     := { ARG : ({ STR : char+ } | { VALUE : '#' })* } ;\n" +
        "text          := { TEXT : text-char+ } ;\n" +
        "expr-choice   := { EXPR_CHOICE : '>' argument ('|' argument)* } ;\n" +
        "expr-plural   := { EXPR_PLURAL : '?' argument ('|' argument)? } ;\n" +
        "expr-singular := { EXPR_SINGULAR : '!' argument ('|' argument)? } ;\n" +
        "!expr         := expr-choice | expr-plural | expr-singular ;\n" +
        "!tag          := { TAG : '{' { IDX : '0'..'9'+ } expr? '}' } ;\n" +
        "label         := { LABEL : (text | tag)* } ;\r\n")
    .SetStartSymbol("label")
    .Add("LABEL", new PsiCreator(BuildLabel))
    .Add("TEXT", new PsiCreator(BuildText))
    .Add("STR", new PsiCreator(BuildString))
    .Add("TAG", new PsiCreator(BuildTag))
    .Add("VALUE", new PsiCreator(BuildValue))
    .Add("EXPR_CHOICE", new PsiCreator(BuildChoice))
    .Add("EXPR_SINGULAR", new PsiCreator(BuildSingular))
    .Add("EXPR_PLURAL", new PsiCreator(BuildPlural))
    .Add("ARG", new PsiCreator(BuildArgument))
    .Complete(null);

/// <summary>
/// values holds formatted arguments by index, and counts holds the numbers used to choose
/// alternatives. textIndex moves through texts in the same order the builders filled it.
/// </summary>
internal void Render(CharArrayBuilder result, [ArrayParam] string[] values, [ArrayParam] int[] counts)
{
    var pc = 0;
    var textIndex = 0;
    while(pc<program.Length)
    {
        var stage = program[pc++];
        switch(stage)
        {
        default:
            var choices = program[pc++];
            // Reads the argument index stored after the sizes without advancing pc.
            var index = program[pc+choices];
            var fallback = values[index];
            switch(stage)
            {
            case 3:
                // Picks the alternative by count, clamped to the range: with 3 alternatives, a
                // count of 5 selects index 2.
                index = MathUtil.Clamp(counts[index], 0, choices-1);
                break;
            case 4:
                // For "{0?a|b}", a count of 1 gives "b" and any other count gives "a". For
                // "{0?s}", a count of 1 selects index 1, which doesn't exist, so nothing is
                // written.
                index = (counts[index] == 1) ? 1 : 0;
                break;
            case 5:
                // The mirror of plural: a count of 1 selects the first alternative.
                index = (counts[index] != 1) ? 1 : 0;
                break;
            default:
                TinmanException.ReportUnknownItem("Label.FormatInternal", "Command", stage);
                return;
            }
            // Every alternative is walked, chosen or not, so pc and textIndex stay aligned with
            // the stored sizes.
            for(var choice=0; choice<choices; choice++)
            {
                var size = program[pc++];
                if(choice == index)
                {
                    for(var i=0; i<size; i++)
                    {
                        var text = texts[textIndex + i];
                        result.Append((text != null) ? text : fallback);
                    }
                }
                textIndex += size;
            }
            // Steps over the argument index that was read ahead earlier.
            pc++;
            break;
        case 2:
            result.Append(values[program[pc++]]);
            break;
        case 1:
            result.Append(texts[textIndex++]);
            break;
        }
    }
}

public static readonly Label Default = CreateDefault();

/// <summary>
/// Supplies the grammar that Compile parses with; Compile casts the LABEL node result to Label.
/// </summary>
internal static readonly SingletonBase<Grammar> Parser = new FactorySingleton<Grammar>(() => CreateGrammar());
}
