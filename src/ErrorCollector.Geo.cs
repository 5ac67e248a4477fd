internal partial class ErrorCollector
{
    /// <summary>Keeps <paramref name="source"/> as the input the collected messages refer to.</summary>
    public void AttachSource(SourceText source) => Add(source);
}
