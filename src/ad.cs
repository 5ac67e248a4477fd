using System;

/// <summary>
/// Marks code with the <c>[ad]</c> annotation (the value-type marker that WellKnownNames looks for).
/// </summary>
internal sealed class ad : Attribute
{
}
