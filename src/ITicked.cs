/// <summary>
/// Exposes an indexed long Ticks value.
/// </summary>
internal interface ITicked
{
	[Indexed]
	long Ticks { get; }
}
