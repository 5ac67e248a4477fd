/// <summary>
/// Line drawing style; Solid is 0 and so is the default value.
/// </summary>
internal enum LineStyle
{
	Solid, Dashed, Dotted,
	// The same values as the refinement state of a mesh: none, stable (converged) or complete.
	None = Solid, Stable = Dashed, Complete = Dotted
}
