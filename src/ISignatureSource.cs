/// <summary>
/// A model node from which a call signature is built.
/// </summary>
internal interface ISignatureSource
{
}
