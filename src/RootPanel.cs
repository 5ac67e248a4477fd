/// <summary>The top panel of a widget frame; its properties are the localized texts of the frame.</summary>
internal sealed class RootPanel : Panel
{
    /// <summary>Places the panel over <paramref name="bounds"/> (the whole surface).</summary>
    public void Arrange(Rect bounds)
    {
        SetLayout(bounds, bounds.Size);
    }

    /// <summary>The text stored for <paramref name="key"/>, or the key itself.</summary>
    public string Property(string key) => Localize(key);

    /// <summary>Stores the text for <paramref name="key"/>; null removes it.</summary>
    public void Property(string key, string value) => SetLocalized(key, value);
}
