/// <summary>An object whose pending writes can be flushed to its store.</summary>
internal interface FlushTarget
{
    void Flush();

    void FlushNow() => Flush();
}
