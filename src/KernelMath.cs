/// <summary>
/// Computes an integer size either as (9 + 3a + b) / 6, truncated, or as a font's height raised to
/// an odd number.
/// </summary>
internal static class KernelMath
{
	[HotPath]
	public static int KernelSize(int firstValue, int secondValue)
	{
		return (9 + 3 * firstValue + secondValue) / 6;
	}

	[HotPath]
	public static int KernelSize(FontHandle coloring)
	{
		int size = TextMeasure.GetHeight(coloring);
		if (size % 2 == 0)
		{
			size++;
		}
		return size;
	}
}
