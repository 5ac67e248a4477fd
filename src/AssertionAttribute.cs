using System;

/// <summary>
/// Marks code with the <c>[Assertion]</c> annotation.
/// </summary>
internal sealed class AssertionAttribute : Attribute
{
}
