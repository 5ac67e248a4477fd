/// <summary>
/// Supplies the base component format with new T instances through CreateInstance, forwarding
/// either prefix and suffix or prefix and capacity.
/// </summary>
internal sealed class ComponentFormatOf<T> : ComponentFormatBase where T : class, ISerializable, new()
{
	public ComponentFormatOf(string prefix, string suffix) : base(prefix, suffix)
	{
	}

	public ComponentFormatOf(string prefix, int capacity) : base(prefix, capacity)
	{
	}

	public override ISerializable CreateInstance()
	{
		// The class, ISerializable and new() constraints ensure T has a parameterless constructor
		// and converts to ISerializable.
		return DefaultConstructorInvoker<T>.CreateDefault();
	}
}
