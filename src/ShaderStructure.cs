/// <summary>
/// A named structure with a size, formatted as a struct declaration followed by a size comment.
/// </summary>
internal sealed class ShaderStructure
{
    public readonly string Name;
    public readonly int Size;

    public override string ToString()
    {
        return TextBuilder.CreateEncoder("struct #; // size: #").Arg(Name, (TextEscaper)null).Arg((long)this.Size, NumberStyle.Default);
    }
}
