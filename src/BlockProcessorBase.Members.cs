internal abstract partial class BlockProcessorBase
{
    int IByteStream.Position => Length;
}
