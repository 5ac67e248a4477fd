/// <summary>
/// Sweeps a rectangle, optionally with a step, and exposes an int Span.
/// </summary>
[InterfaceContract]
internal interface IRangeProbe
{
	int Span { get; }

	void Sweep(int x, int y, int width, int height, int step);

	void Sweep(int x, int y, int width, int height);
}
