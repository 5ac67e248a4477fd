/// <summary>Keys asked through <see cref="IPropertyBag"/> are the root panel's properties.</summary>
internal sealed partial class WidgetGui
{
    string IPropertyBag.__nf9ba08839afef3e08267ea9a(string path) => Property(path);
}
