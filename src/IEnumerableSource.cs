/// <summary>The rows of one tree level: their count, change notices, and the sources of child levels.</summary>
internal interface IEnumerableSource : Disposable
{
    int Count { get; }

    /// <summary>Notices of inserted, changed and removed rows.</summary>
    ITypedNotifier<LayoutEntry> Items { get; }

    /// <summary>True when the row has children.</summary>
    bool MoveNext(int index);

    /// <summary>The source of the row's children, or null.</summary>
    IEnumerableSource GetChildAt(int index);
}
