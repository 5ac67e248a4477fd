/// <summary>CodeWriter members that write a node through its own WriteTo.</summary>
internal partial class CodeWriter
{
    public CodeWriter Write(CodeNode node, ScopedSettings settings)
    {
        node.WriteTo(this, settings);
        return this;
    }

    public CodeWriter lvy(CodeNode node, ScopedSettings settings)
    {
        return Write(node, settings);
    }
}
