using System;

/// <summary>
/// Mirror bits, where Both = 3 is Horizontal | Vertical; this is the default for Mirror.
/// </summary>
[Flags]
internal enum MirrorMode
{
	None = 0, Horizontal = 1, Vertical = 2, Both = 3,

	// Coverage classes: Covered and Uncovered bits, Mixed when both were seen.
	Covered = Horizontal, Uncovered = Vertical, Mixed = Both,
	Full = Covered, Complete = Covered, Inside = Covered, Present = Covered,
	Empty = Uncovered, Outside = Uncovered, Partial = Mixed, ModifySample = Mixed,
}
