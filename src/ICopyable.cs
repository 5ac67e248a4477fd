/// <summary>
/// An equatable, serializable value that merges with another, inverts, and maps x, y, z to a
/// Vector3.
/// </summary>
internal interface ICopyable : ISerializable, System.IEquatable<ICopyable>, IFactory, IHasOpenState
{
	ICopyable Merge(ICopyable other);

	ICopyable Inverse();

	Vector3 Transform(double x, double y, double z);
}
