/// <summary>
/// Exposes IsOpen; ICopyable, IRangeValue and IPointEvaluator all inherit it.
/// </summary>
internal interface IHasOpenState
{
	bool IsOpen { get; }
}
