internal partial class ConfigMessageFactory
{
    /// <summary>Same as <see cref="WithPrefix"/>: the exception for this message raised by <paramref name="source"/>.</summary>
    public ParseException WithSource(string source) => WithPrefix(source);
}
