using System;

/// <summary>
/// ReadWrite and Both are both 3; Standard is 7, and Full sets all four low bits (15).
/// </summary>
[Flags]
internal enum OpenFlags
{
	ReadWrite = 0b00_0000_0011, 
	None = 0b00_0000_0000, 
	Read = 0b00_0000_0001, 
	Write = 0b00_0000_0010, 
	Both = None + Read + Write, 
	Extended = 0b00_0000_1100, 
	Append = 0b00_0000_0100, 
	Truncate = 0b00_0000_1000, 
	Standard = 0b00_0000_0111, 
	Full = Read | Standard | Append | Truncate, 
	// Text precision of a latitude/longitude (a 3-bit field), and trimming of zero fields.
	Degrees = 0b00_0001_0000, 
	Minutes = 0b00_0010_0000, 
	Seconds = 0b00_0011_0000, 
	Milliseconds = 0b00_0100_0000, 
	PrecisionMask = 0b00_0111_0000, 
	DegreesMinutes = Minutes, 
	TrimZeros = 0b00_1000_0000, 
}
