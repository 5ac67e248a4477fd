/// <summary>
/// The "C++" project generator, not flagged as managed, whose project models are ElementFilter
/// contexts, shared through Instance.
/// </summary>
internal sealed class CppGenerator : ProjectGenerator
{
    public CppGenerator()
      : base("C++", false)
    {
    }

    protected override FileContext CreateFileContext() => new ElementFilter();

    internal static readonly SingletonBase<CppGenerator> Instance = new DefaultSingleton<CppGenerator>();
}
