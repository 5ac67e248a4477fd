/// <summary>
/// A CX syntax node that collections of <typeparamref name="T"/> can hold.
/// </summary>
internal interface ICxCollectable<T>
{
}
