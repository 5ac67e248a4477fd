using System;

/// <summary>
/// Marks code with the <c>[Computed]</c> annotation.
/// </summary>
internal sealed class ComputedAttribute : Attribute
{
}
