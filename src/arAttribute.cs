using System;

/// <summary>
/// Marks code with the <c>[ar]</c> annotation.
/// </summary>
internal sealed class arAttribute : Attribute
{
}
