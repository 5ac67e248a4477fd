/// <summary>
/// Line drawing style; Solid is 0 and so is the default value.
/// </summary>
internal enum LineStyle
{
	Solid, Dashed, Dotted
}
