/// <summary>
/// Turns the bytes of a fetched resource into text, using its content type.
/// </summary>
internal interface TextProcessor
{
    /// <summary>
    /// Decodes buffer into output and tells whether it could.
    /// </summary>
    bool DecodeInto(ByteBuffer buffer, string contentType, CharArrayBuilder output);
}
