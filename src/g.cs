using System;

/// <summary>
/// Marks code with the <c>[g]</c> annotation (the serializable marker that WellKnownNames looks for).
/// </summary>
internal sealed class g : Attribute
{
}
