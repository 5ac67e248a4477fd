using System;

/// <summary>
/// Bit flags in which All = 7 is Read | Write | Execute.
/// </summary>
[Flags]
internal enum AccessFlags2
{
	None = 0, Read = 1, Write = 2, Execute = 4, All = 7,
	// Cube node links: a forward (strong) or backward (reversed) edge, and a face root.
	Forward = 8, Backward = 16, Face = 32, Strong = Forward, Reversed = Backward
}
