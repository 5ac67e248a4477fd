using System;

/// <summary>
/// Marks code with the <c>[Hook]</c> annotation.
/// </summary>
internal sealed class HookAttribute : Attribute
{
}
