/// <summary>The names the widgets use for the resolver (as their object resolver).</summary>
internal sealed partial class TextResolver
{
    public string Resolve(string path) => Get(path);

    public void __nf9ba08839afef3e08267ea9a(string key, string value) => Set(key, value);
}
