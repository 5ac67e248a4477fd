using System;

/// <summary>
/// Marks code with the <c>[ak]</c> annotation (the extension-method marker that WellKnownNames looks for).
/// </summary>
internal sealed class ak : Attribute
{
}
