using System;

/// <summary>
/// Marks code with the <c>[Constructor]</c> annotation.
/// </summary>
internal sealed class ConstructorAttribute : Attribute
{
}
