/// <summary>An object whose state can be saved to and restored from a nested array.</summary>
internal interface StateBase
{
    void LoadState(ArrayReader reader);

    void SaveState(ArrayBuilder builder);
}
