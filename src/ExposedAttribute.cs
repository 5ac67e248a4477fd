using System;

/// <summary>
/// Marks code with the <c>[Exposed]</c> annotation.
/// </summary>
internal sealed class ExposedAttribute : Attribute
{
}
