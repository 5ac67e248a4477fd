/// <summary>
/// Draws the parts of a checkbox at a fixed size, with both width and height clamped to at least 1.
/// DrawIcon fills a Width-by-Width box and draws the icon offset by (Width+1)/2 from its corner.
/// DrawBox fills a box inset 4 px on each side, swapping Width and Height when vertical.
/// </summary>
[TestHook]
[Flag]
[Inline]
internal struct CheckboxPainter
{
	public readonly int Width;

	public readonly int Height;

	private readonly Palette palette;

	public CheckboxPainter(Palette palette, int width, int height)
	{
		this.palette = palette;
		Width = MathUtil.Max(1, width);
		Height = MathUtil.Max(1, height);
	}

	public void DrawIcon(RenderContext context, IComparableKey icon, int x, int y)
	{
		context.FillRect(x, y, Width, Width, 5, palette.Overlay, palette.SurfaceRaised, BorderFlags.All);
		x += Width + 1 >> 1;
		y += Width + 1 >> 1;
		Palette.DrawFrame(context, (Drawable)context.Icons.Resolve(icon, null), x, y, palette.Text, palette.SurfaceRaised, TextFlags.None);
	}

	public void DrawBox(RenderContext context, int x, int y, bool vertical)
	{
		int boxWidth = (vertical ? Height : Width);
		int boxHeight = (vertical ? Width : Height);
		context.FillRect(x + 4, y + 4, boxWidth - 8, boxHeight - 8, 3, palette.Overlay, palette.Outline, BorderFlags.All);
	}
}
