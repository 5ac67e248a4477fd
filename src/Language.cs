/// <summary>
/// The languages that the generators write.
/// </summary>
internal enum Language
{
    Cpp,
    Cs,
    Java
}
