/// <summary>Looks up strings by key (display texts, resource paths); unknown keys come back as given.</summary>
internal interface IPropertyBag
{
    string Resolve(string path);

    string Get(string key) => Resolve(key);
}
