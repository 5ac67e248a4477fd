/// <summary>
/// Adds tiles to a coverage until the canvas becomes Dirty, then drops the coverage so every later
/// Add returns false.
/// </summary>
sealed class RegionCollector : IMatchTest<CubemapRect>
{
	readonly CanvasBase canvas;
	internal TileCoverage Target;
	public bool Add(CubemapRect rect)
	{
		if (Target == null)
		{
			return false;
		}
		if (canvas.Dirty)
		{
			Target = null;
			return false;
		}
		return Target.Add(rect);
	}
	internal RegionCollector(CanvasBase canvas, TileCoverage target)
	{
		this.canvas = canvas;
		Target = target;
	}
}
