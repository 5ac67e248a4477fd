/// <summary>The kind of a config message; only Warning is not an error.</summary>
internal enum ConfigMessageKind
{
    Error,
    Warning,
    Invalid,
    InvalidValue,
    NotFound,
    FileNotFound,
}
