internal sealed partial class StyleKey<T>
{
    /// <summary>The key's name, under which its values are stored.</summary>
    public string Label => keyName;

    public T Get(GuiComponent widget, T fallback, StyleSelector style) => GetFor(widget, fallback, style);

    public T Resolve(GuiComponent widget) => Get(widget);

    public void Set(GuiComponent widget, T value, StyleSelector style) => SetFor(widget, value, style);

    /// <summary>Sets the widget's own value, used for every selector that has none of its own.</summary>
    public void SetDefault(GuiComponent widget, T value) => Set(widget, value);

    public void Reset(GuiComponent widget, StyleSelector style) => Clear(widget, style);
}
