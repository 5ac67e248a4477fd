/// <summary>
/// A message about a config value (an error or a warning), with the static factories that make one.
/// </summary>
internal partial class ConfigMessageFactory : Diagnostic2
{
    public readonly string Text;
    public readonly ConfigMessageKind Kind;

    /// <summary>The text the message is about, when known; a parse failure uses it to name the line.</summary>
    public SourceText Input;

    public ConfigMessageFactory(string text, ConfigMessageKind kind)
    {
        Text = text;
        Kind = kind;
    }

    public static ConfigMessageFactory Create(string text, ConfigMessageKind kind)
    {
        return new ConfigMessageFactory(text, kind);
    }

    /// <summary>The message for a size or count that was left at zero.</summary>
    public static ConfigMessageFactory Create()
    {
        return new ConfigMessageFactory("Value must be greater than zero.", ConfigMessageKind.Invalid);
    }

    /// <summary>The message for a value that must be given but was not.</summary>
    public static ConfigMessageFactory Required()
    {
        return new ConfigMessageFactory("Value is required.", ConfigMessageKind.Error);
    }

    public static ConfigMessageFactory Missing() => Required();

    /// <summary>The message for a value whose use failed, with the failure's text.</summary>
    public static ConfigMessageFactory Failure(string text = "Value is invalid.", ConfigMessageKind kind = ConfigMessageKind.Error)
    {
        return new ConfigMessageFactory(text, kind);
    }

    /// <summary>The message for a path that names no existing file.</summary>
    public static ConfigMessageFactory FileNotFound(FilePath path, ConfigMessageKind kind)
    {
        return new ConfigMessageFactory("File not found: " + path, kind);
    }

    public static ConfigMessageFactory FromMessage(string text, ConfigMessageKind kind) => new ConfigMessageFactory(text, kind);

    /// <summary>The message for a path that names no existing file.</summary>
    public static ConfigMessageFactory FromPath(FilePath path, ConfigMessageKind kind) => FileNotFound(path, kind);

    /// <summary>The message for a path that names no existing directory.</summary>
    public static ConfigMessageFactory DirectoryNotFound(FilePath path, ConfigMessageKind kind)
    {
        return new ConfigMessageFactory("Directory not found: " + path, kind);
    }

    /// <summary>The message for a rule that a grammar uses but never defines.</summary>
    public static ConfigMessageFactory UnresolvedRule()
    {
        return new ConfigMessageFactory("Rule is used but not defined.", ConfigMessageKind.Error);
    }

    /// <summary>
    /// The exception for this message found by <paramref name="prefix"/> ("prefix: text"), with the
    /// line and column when this is a parse failure and the input is known.
    /// </summary>
    public ParseException WithPrefix(string prefix)
    {
        string where = "";
        ParseDiagnosticBase parse = this as ParseDiagnosticBase;
        if (parse != null && Input != null)
        {
            int line, column;
            Input.GetPosition(parse.Source.Start, out line, out column);
            where = " at " + (line + 1) + ":" + (column + 1);
        }
        return new ParseException(prefix + ": " + Text + where);
    }

    /// <summary>Same as <see cref="WithPrefix"/>.</summary>
    public ParseException WithContext(string context) => WithPrefix(context);

    public override string ToString()
    {
        return (Kind == ConfigMessageKind.Warning ? "Warning: " : "Error: ") + Text;
    }

    /// <summary>An exception from the given component carrying this message's text.</summary>
    public TinmanException ToException(string source)
    {
        return TinmanException.Create(source, Text);
    }

    /// <summary>The message of a value that failed to evaluate.</summary>
    public static ConfigMessageFactory InvalidValue()
    {
        return new ConfigMessageFactory("Value is invalid.", ConfigMessageKind.Error);
    }
}
