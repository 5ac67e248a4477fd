/// <summary>Hears of ranges of a mutable geometry that changed.</summary>
internal interface IRangeSink
{
    void MarkVerticesDirty(int start, int count);

    void MarkIndicesDirty(int start, int count);
}
