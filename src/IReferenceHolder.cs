/// <summary>
/// A link of a model node that refers to other nodes by key.
/// </summary>
internal interface IReferenceHolder
{
}
