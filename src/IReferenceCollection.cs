/// <summary>
/// A link that resolves to any number of <typeparamref name="T"/> nodes.
/// </summary>
internal interface IReferenceCollection<T>
{
}
