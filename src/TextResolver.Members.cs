/// <summary>The names the widgets use for the resolver (as their object resolver).</summary>
internal sealed partial class TextResolver
{
    public string Resolve(string path) => Get(path);
}
