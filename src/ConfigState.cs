using System;

/// <summary>
/// The outcome of parsing or building: success, or the diagnostics that made it fail. The default
/// value is Unknown (not yet run).
/// </summary>
internal struct ConfigState
{
    public static readonly ConfigState Unknown = default(ConfigState);
    public static readonly ConfigState Success = new ConfigState(new Diagnostic2[0]);

    private readonly Diagnostic2[] diagnostics;

    public ConfigState(Diagnostic2[] diagnostics)
    {
        this.diagnostics = diagnostics;
    }

    /// <summary>Success under the name the project builder uses.</summary>
    public static ConfigState ktx
    {
        get { return Success; }
    }

    /// <summary>The messages of the state; none for an unknown state.</summary>
    public Diagnostic2[] Diagnostics
    {
        get { return diagnostics ?? new Diagnostic2[0]; }
    }

    public bool IsSuccess
    {
        get { return diagnostics != null && diagnostics.Length == 0; }
    }

    /// <summary>An exception that names the source and the first diagnostic.</summary>
    public Exception ToException(string source, string message)
    {
        string detail = diagnostics != null && diagnostics.Length > 0 ? ": " + diagnostics[0] : "";
        return new ParseException(source + (message != null ? ": " + message : "") + detail);
    }
}
