/// <summary>
/// Priority levels numbered from Low = 0 to High = 2.
/// </summary>
internal enum Priority3
{
	Low = 0, Normal = 1, High = 2
}
