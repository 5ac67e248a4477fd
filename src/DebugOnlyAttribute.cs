using System;

/// <summary>
/// Marks code with the <c>[DebugOnly]</c> annotation.
/// </summary>
internal sealed class DebugOnlyAttribute : Attribute
{
}
