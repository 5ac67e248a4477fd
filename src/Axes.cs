using System;

/// <summary>
/// Axis bits, where All = 7 is X | Y | Z.
/// </summary>
[Flags]
internal enum Axes
{
	None = 0, X = 1, Y = 2, Z = 4, All = 7
}
