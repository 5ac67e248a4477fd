/// <summary>
/// Marks a store whose bytes are addressed by file offset.
/// </summary>
internal interface IFileSeekable
{
}
