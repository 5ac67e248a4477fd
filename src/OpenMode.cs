using System;

/// <summary>
/// Open bits, where ReadWrite = 3 is Read | Write.
/// </summary>
[Flags]
internal enum OpenMode
{
	None = 0, Read = 1, Write = 2, ReadWrite = 3,
}
