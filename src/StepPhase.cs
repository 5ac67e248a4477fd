/// <summary>
/// Phases from Initial 0 to Closed 4, with Undefined at -1.
/// </summary>
internal enum StepPhase : int
{
	Undefined = -1, Initial = 0, Next = 1, Middle = 2, Final = 3, Closed = 4
}
