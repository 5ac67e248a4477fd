using System;

/// <summary>
/// Marks code with the <c>[h]</c> annotation (the obsolete marker that WellKnownNames looks for).
/// </summary>
internal sealed class h : Attribute
{
}
