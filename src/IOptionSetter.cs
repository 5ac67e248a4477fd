/// <summary>
/// Sets BufferOptions, fetches a Sample by index, and assigns one with options defaulting to
/// Default.
/// </summary>
internal interface IOptionSetter : IOptioned
{
	void SetOptions(BufferOptions options);

	[HotPath]
	Sample Fetch(int index);

	void Assign(int index, Sample sample, BufferOptions options = BufferOptions.Default);
}
