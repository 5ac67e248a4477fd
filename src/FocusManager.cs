/// <summary>
/// Extension methods that treat an ICounterSet's Current and Maximum as an x and y position. Two
/// overloads shift that position. The Rect overload builds a rectangle from the position plus Width
/// and Height. On each axis it moves that rectangle back inside the bounds, but only when exactly
/// one side overflows. A rectangle wider or taller than the bounds is left where it is.
/// </summary>
internal static class FocusManager
{
	public static void Offset(this ICounterSet superParams, Size2 offsetWidth)
	{
		superParams.Offset(offsetWidth.Width, offsetWidth.Height);
	}

	public static void Offset(this ICounterSet superParams, int left, int top)
	{
		superParams.Current = superParams.Current + left;
		superParams.Maximum = superParams.Maximum + top;
	}

	public static void Offset(this ICounterSet counters, Rect bounds)
	{
		Rect rect = Rect.Create(counters.Current, counters.Maximum, counters.Width, counters.Height);
		int under = MathUtil.Min(0, rect.Left - bounds.Left);
		int over = MathUtil.Max(0, rect.Right - bounds.Right);
		if (under != 0 ^ over != 0)
		{
			counters.Current = counters.Current - under - over;
		}
		under = MathUtil.Min(0, rect.Top - bounds.Top);
		over = MathUtil.Max(0, rect.Bottom - bounds.Bottom);
		if (under != 0 ^ over != 0)
		{
			counters.Maximum = counters.Maximum - under - over;
		}
	}
}
