using System;

/// <summary>
/// Marks code with the <c>[Inline]</c> annotation.
/// </summary>
internal sealed class InlineAttribute : Attribute
{
}
