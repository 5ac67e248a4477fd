using System;

/// <summary>
/// Marks code with the <c>[ReleaseHook]</c> annotation.
/// </summary>
internal sealed class ReleaseHookAttribute : Attribute
{
}
