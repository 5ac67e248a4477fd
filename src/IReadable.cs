/// <summary>
/// A GL object that an effect can bind as a texture or buffer resource.
/// </summary>
internal interface IReadable
{
    /// <summary>
    /// The driver's name (handle) of the object.
    /// </summary>
    nint Handle { get; }

    /// <summary>
    /// The size of the object in bytes.
    /// </summary>
    int Length { get; }
}
