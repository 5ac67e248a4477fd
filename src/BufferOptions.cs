using System;

/// <summary>
/// Default combines every named bit plus bit 30 (Reserved), so it is not equal to any single flag.
/// </summary>
[Flags]
[EnumDescriptor]
internal enum BufferOptions
{
	None = 0, Cached = 1, Dirty = 2, Locked = 4, Hidden = 8, Reserved = 1 << 30, Default = Reserved | Cached | Dirty | Locked | Hidden
}
