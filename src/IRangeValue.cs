/// <summary>
/// Tests and interpolates or extrapolates x, y points; WithFlags returns a variant for given
/// LayerFlags.
/// </summary>
internal interface IRangeValue : IHasOpenState
{
	IRangeValue WithFlags(LayerFlags flags);

	[HotPath]
	bool IsInRange(double x, double y);

	[HotPath]
	Point2 Interpolate(double x, double y);

	[HotPath]
	Point2 Extrapolate(double x, double y);
}
