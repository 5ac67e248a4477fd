using System;

/// <summary>
/// Marks code with the <c>[ab]</c> annotation (the flags marker that WellKnownNames looks for).
/// </summary>
internal sealed class ab : Attribute
{
}
