using System;

/// <summary>
/// Marks code with the <c>[Guard]</c> annotation.
/// </summary>
internal sealed class GuardAttribute : Attribute
{
}
