/// <summary>
/// The "Java" project generator, not flagged as managed, whose project models are JavaGenerator2
/// contexts, shared through Instance.
/// </summary>
internal sealed class JavaGenerator : ProjectGenerator
{
    public JavaGenerator()
      : base("Java", false)
    {
    }

    protected override FileContext CreateFileContext() => new JavaGenerator2();

    internal static readonly SingletonBase<JavaGenerator> Instance = new DefaultSingleton<JavaGenerator>();
}
