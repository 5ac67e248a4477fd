/// <summary>
/// Transition kinds; Instant = 0.
/// </summary>
internal enum TransitionKind
{
	Instant = 0, Fade = 1, Slide = 2
}
