using System;

/// <summary>
/// Marks code with the <c>[Factory]</c> annotation.
/// </summary>
internal sealed class FactoryAttribute : Attribute
{
}
