/// <summary>
/// Transition kinds; Instant = 0.
/// </summary>
internal enum TransitionKind
{
	Instant = 0, Fade = 1, Slide = 2,
	/// <summary>The signal of an event panel's first (left) button, the one that carries the panel's object.</summary>
	Down = 1
}
