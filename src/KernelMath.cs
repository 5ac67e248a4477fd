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
		// The result is always odd: a height of 14 becomes 15.
		int num = TextMeasure.GetHeight(coloring);
		if (num % 2 == 0)
		{
			num++;
		}
		return num;
	}
}
