/// <summary>
/// The field layout of a type, with the values of the runtime's layout kinds: values below
/// <see cref="Default"/> mark a struct with sequential or explicit layout.
/// </summary>
internal enum TypeLayout
{
    Sequential = 0,
    Explicit = 2,
    Default = 3
}
