[TestHook]
[Flag]
[Inline]
internal partial struct TextSpan
{
	public readonly string Text;

	public readonly Point Position;

	private TextSpan(Point position, string text)
	{
		Text = text;
		Position = position;
	}

	/// <summary>
	/// Empty has null text and the position (0, -1).
	/// </summary>
	public static readonly TextSpan Empty = new TextSpan(Point.Create(0, -1), null);
}
