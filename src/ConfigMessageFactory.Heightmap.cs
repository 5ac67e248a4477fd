internal partial class ConfigMessageFactory
{
    /// <summary>The message for a file path that gives no usable data, of the given kind.</summary>
    public static ConfigMessageFactory CreateInvalid(FilePath path, ConfigMessageKind kind) => FileNotFound(path, kind);

    /// <summary>The message for a field value that is not valid.</summary>
    public static ConfigMessageFactory CreateInvalid() => InvalidValue();
}

internal partial class ConfigMessageFactory
{
    /// <summary>The message for a path that names no existing file (pyramid datasets).</summary>
    public static ConfigMessageFactory ForPath(FilePath path, ConfigMessageKind kind) => FileNotFound(path, kind);
}
