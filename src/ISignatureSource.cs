/// <summary>
/// A model node whose signature (the exception types it may throw) is built from the nodes it
/// refers to.
/// </summary>
internal interface ISignatureSource : IReferenceSource
{
}
