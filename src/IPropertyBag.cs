/// <summary>Looks up strings by key (display texts, resource paths); unknown keys come back as given.</summary>
internal interface IPropertyBag
{
    string __nf9ba08839afef3e08267ea9a(string path);

    string Get(string key) => __nf9ba08839afef3e08267ea9a(key);
}
