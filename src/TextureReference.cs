/// <summary>
/// A texture used by a material entry, by its source.
/// </summary>
internal sealed class TextureReference
{
    public IScopeNode Source;

    public TextureReference(IScopeNode source)
    {
        this.Source = source;
    }
}
