using System;

/// <summary>
/// Open bits, where ReadWrite = 3 is Read | Write.
/// </summary>
[Flags]
internal enum OpenMode
{
	None = 0, Read = 1, Write = 2, ReadWrite = 3,
	/// <summary>Dialogs: Modal disables the side slots while open; Stretch fills the dialog area.</summary>
	Modal = 4, Stretch = 8,
}
