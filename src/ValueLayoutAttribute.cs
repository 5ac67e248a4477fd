using System;

/// <summary>
/// Marks code with the <c>[ValueLayout]</c> annotation.
/// </summary>
internal sealed class ValueLayoutAttribute : Attribute
{
}
