/// <summary>
/// How a virtual path mapping may be used: read only, read and write, or read, write and create.
/// </summary>
internal enum VirtualPathUsage
{
    Read = 0,
    Write = 1,
    Create = 2,
}
