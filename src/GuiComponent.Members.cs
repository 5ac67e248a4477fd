/// <summary>Texts asked through <see cref="IPropertyBag"/> are localized; a component scrolls its content as an <see cref="ICounterSet"/>.</summary>
abstract partial class GuiComponent
{
    string IPropertyBag.Resolve(string path) => Localize(path);

    /// <summary>Ends rendering: the render context and the fonts built for it are released.</summary>
    public void End() => DetachRenderContext();

    int ICounterSet.Current
    {
        get
        {
            return ScrollX;
        }
        set
        {
            ScrollX = value;
        }
    }

    int ICounterSet.Maximum
    {
        get
        {
            return ScrollY;
        }
        set
        {
            ScrollY = value;
        }
    }

    int ICounterSet.ViewWidth => Width;

    int ICounterSet.ViewHeight => Height;

    /// <summary>One line of the primary font, as the arrow keys scroll.</summary>
    int ICounterSet.ScrollStep => primaryBuffer.LineHeight;
}
