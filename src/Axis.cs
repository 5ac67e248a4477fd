/// <summary>
/// Axis direction; Horizontal is 0.
/// </summary>
[EnumDescriptor]
internal enum Axis
{
	Horizontal, Vertical,
	// The model's handedness: Positive is the unmirrored default.
	Default = Horizontal,
	Positive = Horizontal,
	Negative = Vertical,
	// A camera's handedness: left-handed is the mirrored one.
	Left = Negative,
	// A model's up axis: Z-up is the unmirrored default, Y-up the mirrored one.
	ZUp = Positive,
	YUp = Negative,
	// The up axis of a model's normals: the unmirrored one.
	Up = Positive,
}
