using System;

/// <summary>
/// Marks code with the <c>[Owned]</c> annotation.
/// </summary>
internal sealed class OwnedAttribute : Attribute
{
}
