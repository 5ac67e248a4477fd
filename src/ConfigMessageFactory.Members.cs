internal partial class ConfigMessageFactory
{
    private static ConfigMessageFactory instance;

    /// <summary>The element the message is about (a model node for the translator's rules), when known.</summary>
    public object Source;

    /// <summary>The shared invalid-data message.</summary>
    public static ConfigMessageFactory GetInstance() => instance ??= new ConfigMessageFactory("Invalid data.", ConfigMessageKind.Error);

    /// <summary>The error for data that <paramref name="source"/> ("Type.Method") cannot read; the format is named by the type part.</summary>
    public ArchiveIoException InvalidData(string source)
    {
        int dot = source == null ? -1 : source.IndexOf('.');
        return ArchiveIoException.ForDataFormat(source, dot < 0 ? source : source.Substring(0, dot));
    }
}
