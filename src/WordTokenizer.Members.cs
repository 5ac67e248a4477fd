internal sealed partial class WordTokenizer
{
    /// <summary>Same as <see cref="Reset"/>: the next run starts a block and gets no leading space.</summary>
    public void Clear()
    {
        Reset();
    }
}
