/// <summary>
/// A range value tied to a source, target rectangle and anchor system that evaluates and projects
/// points, and samples values, gradients, tangents and unprojections.
/// </summary>
internal interface IPointEvaluator : IRangeValue, IHasOpenState
{
	[Indexed]
	ISourced Source { get; }

	[Indexed]
	Rect2d Target { get; }

	[Indexed]
	CoordinateSystem Anchor { get; }

	Point2 Evaluate(double x, double y, double z);

	/// <summary>
	/// orientation defaults to Auto here and in the matching Project.
	/// </summary>
	Point2 Evaluate(double x, double y, Orientation orientation = Orientation.Auto);

	Point2 Project(double x, double y, double z);

	Point2 Project(double x, double y, Orientation orientation = Orientation.Auto);

	Vector3 SampleValue(double x, double y);

	CubeDirection SampleGradient(double x, double y);

	Vector3 Unproject(double x, double y);

	CubeDirection SampleTangent(double x, double y);
}

/// <summary>
/// Off is 0 and On is 1; every alias reuses one of them except Position, which is 7.
/// </summary>
internal enum SwitchState
{
	Off,

	On,
	// Map topology: On is a cube (one size), Off a flat width by height grid.
	Cube = On,
	Cubemap = On,
	Cubic = On,
	Flat = Off,
	OneD = On,
	Position = 7,
	PowerOfTwo = On,
	Rect = Off,
	Rectangle = Off,
	Rectangular = Off,
	TwoD = Off,
	TwoDimensional = Off,
}
