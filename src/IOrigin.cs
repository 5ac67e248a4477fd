/// <summary>
/// A serializable origin with a Matrix3 and indexed Size that samples and projects points;
/// WithAngle, Translate, Offset and WithSize each return an IOrigin.
/// </summary>
internal interface IOrigin : ISerializable, System.IEquatable<IOrigin>, IFactory
{
	Matrix3 Matrix { get; }

	[Indexed]
	int Size { get; }

	[HotPath]
	Vector3 Sample(double x, double y);

	IOrigin WithAngle(Orientation orientation);

	IOrigin Translate(double x, double y);

	IOrigin Offset(double x, double y);

	IOrigin WithSize(int index);

	[HotPath]
	Point2 Project(double x, double y, double z = 0d);
}
