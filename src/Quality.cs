/// <summary>
/// Quality levels, numbered upward from Low = 0 to Ultra = 3.
/// </summary>
internal enum Quality
{
	Low = 0, Medium, High, Ultra, Highest = Ultra,
	// The same four values read as the triangle modes of an index buffer.
	Strip = Low, List = Medium, Sector = High, Packed = Ultra
}
