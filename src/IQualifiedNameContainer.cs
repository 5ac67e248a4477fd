/// <summary>
/// A node whose children are found by names of type <typeparamref name="T"/>.
/// </summary>
internal interface IQualifiedNameContainer<T>
{
}
