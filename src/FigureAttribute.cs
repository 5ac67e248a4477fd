using System;

/// <summary>
/// Marks code with the <c>[Figure]</c> annotation.
/// </summary>
internal sealed class FigureAttribute : Attribute
{
}
