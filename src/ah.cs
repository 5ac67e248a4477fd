using System;

/// <summary>
/// Marks code with the <c>[ah]</c> annotation (the debugger marker that WellKnownNames looks for).
/// </summary>
internal sealed class ah : Attribute
{
}
