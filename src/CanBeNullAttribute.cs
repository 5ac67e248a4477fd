using System;

/// <summary>
/// Marks code with the <c>[CanBeNull]</c> annotation.
/// </summary>
internal sealed class CanBeNullAttribute : Attribute
{
}
