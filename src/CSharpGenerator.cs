/// <summary>
/// The "C#" project generator, flagged as managed, whose project models are ta contexts, shared
/// through Instance.
/// </summary>
internal sealed class CSharpGenerator : ProjectGenerator
{
    public CSharpGenerator()
      : base("C#", true)
    {
    }

    protected override FileContext CreateFileContext() => new ta();

    internal static readonly SingletonBase<CSharpGenerator> Instance = new DefaultSingleton<CSharpGenerator>();
}
