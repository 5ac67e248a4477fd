/// <summary>
/// One axis of a container's layout: what a layout reads from and writes to an item along this axis
/// (sizes, margins, origin cell and placement).
/// </summary>
internal interface IIndexMap<T>
{
    /// <summary>0 for fixed, fractional and independent fill, 2 for parent and combined fill, 1 otherwise.</summary>
    int GetSizeKind(T item);

    int MeasureWidth(T item);

    void ApplyLayout(T item, int value, int x, int y);

    Point GetOrigin(T item);

    Pair<int, int> GetMinSize(T item);

    Pair<int, int> GetMaxSize(T item);

    int GetWidth(T item);

    int GetAbsolutePosition(T item);

    int GetMarginLeft(T item);

    IReadOnlyList<T> GetChildren(T item);

    bool IsMaxSizeSet(T item);

    bool TestFlagX(T item);

    bool IsFixedType(T item);

    bool TestFlagB(T item);
}
