/// <summary>The calls a widget application passes on to each of its widgets.</summary>
internal partial interface IDocumentNode
{
    /// <summary>Prepares the widget and draws its state to the surface.</summary>
    void Render();

    /// <summary>Sets the listener.</summary>
    void Handle(IListingModel intent);

    /// <summary>Removes the listener.</summary>
    void Reset();
}
