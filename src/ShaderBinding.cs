/// <summary>
/// Immutable triple of a name, a LayerKind binding and an index; the constructor takes binding
/// before index.
/// </summary>
internal sealed class ShaderBinding
{
    public readonly string name;

    public readonly int index;

    public readonly LayerKind binding;

    internal ShaderBinding(string name, LayerKind binding, int index)
    {
        this.name = name;
        this.index = index;
        this.binding = binding;
    }
}
