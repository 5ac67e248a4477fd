internal abstract partial class ParseDiagnosticBase : ConfigMessageFactory, ExpressionNode {
    public readonly DiagnosticKind kind;
    private readonly Point _source;
    public Point Source {
        get { return _source; }
    }
    /// <summary>
    /// Stores source as Input before prefixing, so each call replaces the input set by an earlier
    /// call.
    /// </summary>
    public ParseException Fail(string title, SourceText source) {
        Input = source;
        return WithPrefix(title);
    }
    /// <summary>
    /// Only DiagnosticKind.Warning maps to a warning message; every other kind becomes an error.
    /// </summary>
    protected ParseDiagnosticBase(string text, Point source, DiagnosticKind kind) : base(text, kind == DiagnosticKind.Warning ? ConfigMessageKind.Warning : ConfigMessageKind.Error) {
        _source = source;
        this.kind = kind;
    }
}
