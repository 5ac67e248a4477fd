/// <summary>An object whose pending writes can be flushed to its store.</summary>
internal interface FlushTarget
{
    void Flush();

    void __nc9438e1adc54fa320145363e() => Flush();
}
