/// <summary>A content node whose children are inline nodes: text runs, links, images and breaks.</summary>
internal interface InlineContainer<T>
{
    IReadOnlyArray<T> Items { get; }
}
