/// <summary>How strongly a member may throw, or how strongly a throw is reported (weakest first).</summary>
internal enum ThrowSeverity
{
    None,
    Debug,
    Info,
    Minor,
    Possible,
    Optional,
    Declared,
    Warning,
    Required,
    Major,
    Error,
    Throws
}
