/// <summary>
/// Where a block of generated statements stands: inside an enclosing block, or as the body of a
/// method, which gets its own braces and prologue.
/// </summary>
internal enum BlockContext
{
    Block,
    Method
}
