internal abstract partial class DigestBase
{
    int IByteRegion.Offset => BlockSize;

    int IByteRegion.Size => EncodedLength;

    PayloadKind IByteRegion.Kind => Algorithm;

    string IByteRegion.Label => AlgorithmName;
}
