/// <summary>
/// Where a block of generated statements stands: inside an enclosing block, or as the body of a
/// method, which gets its own braces and prologue.
/// </summary>
internal enum BlockContext
{
    Block,
    Method,

    /// <summary>
    /// A try statement with a finally body: it gets its own braces, whose prologue has the finally
    /// body run when they are left (C++ has no finally).
    /// </summary>
    Finally
}
