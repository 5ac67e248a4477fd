/// <summary>The calls a widget application passes on to each of its widgets.</summary>
internal partial interface IDocumentNode
{
    /// <summary>The widget's settings, as IFactory.ToConfig gives them.</summary>
    ConfigValue __nc52c5cb159fd21bc7eede5ba() => ToConfig();

    /// <summary>Stops rendering, as IRenderEvents.End.</summary>
    void __n5faafe70f8c43d0d5bb5dee1() => End();

    /// <summary>Prepares the widget and draws its state to the surface.</summary>
    void __n45854ec348a05bece3375149();

    /// <summary>Sets the listener.</summary>
    void Handle(IListingModel intent);

    /// <summary>Removes the listener.</summary>
    void Reset();
}
