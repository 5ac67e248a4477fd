internal partial interface IMathModel : ILayerInfo
{
	/// <summary>
	/// Axis values double as handedness and up-axis names, Positive being the unmirrored one.
	/// </summary>
	[Indexed]
	Axis Axis { get; }

	[Indexed]
	GeocentricTransform Frame { get; }

	[Indexed]
	UnitOfMeasure Options { get; }

	/// <summary>
	/// Returns a double and writes the Vector3 result; ToLocal forwards here.
	/// </summary>
	[HotPath]
	double Solve(double x, double y, double z, out Vector3 result);

	/// <summary>The model-local point of a world point (Solve).</summary>
	double ToLocal(double x, double y, double z, out Vector3 result) => Solve(x, y, z, out result);

	[HotPath]
	Vector3 Solve(LatLon location);

	/// <summary>
	/// Goes from three doubles to a LatLon, the reverse of Solve(LatLon)'s types.
	/// </summary>
	[HotPath]
	LatLon Build(double x, double y, double z);

	[HotPath]
	Vector3 NorthDirection(double x, double y, double z);

	[HotPath]
	void Split(double x, double y, double z, double w, out Vector3 first, out Vector3 second);

	[HotPath]
	Vector3 Evaluate(double x, double y, double z);

	/// <summary>
	/// WithAxis, WithIndex and Transform each return an IMathModel.
	/// </summary>
	[HotPath]
	IMathModel WithAxis(Axis axis);

	[HotPath]
	IMathModel WithIndex(int index);

	[HotPath]
	IMathModel Transform(Matrix42 matrix);
}
