using System;

/// <summary>
/// Marks code with the <c>[i]</c> annotation (the iterator marker that WellKnownNames looks for).
/// </summary>
internal sealed class i : Attribute
{
}
