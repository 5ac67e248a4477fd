/// <summary>
/// State shared by the component formats (<see cref="ComponentFormatBase"/>). Objects are read by their
/// type name (<see cref="BinaryStream2.ReadObject"/>), so no format table is kept and
/// <see cref="Reset"/>, called at shutdown, has nothing to clear.
/// </summary>
internal static class ComponentFormats
{
    public static void Reset()
    {
    }
}
