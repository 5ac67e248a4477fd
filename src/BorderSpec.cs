[Flag]
[Inline]
internal partial struct BorderSpec
{
	public readonly int Offset;

	public readonly int Width;

	/// <summary>
	/// The constructor takes width first and offset second, the reverse of the field order above.
	/// </summary>
	public BorderSpec(int width, int offset)
	{
		Width = width;
		Offset = offset;
	}

	public static readonly BorderSpec Thin = new BorderSpec(1, 0);

	/// <summary>
	/// Zero width and zero offset, identical to default(BorderSpec).
	/// </summary>
	public static readonly BorderSpec None = default(BorderSpec);
}
