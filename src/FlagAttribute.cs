using System;

/// <summary>
/// Marks code with the <c>[Flag]</c> annotation.
/// </summary>
internal sealed class FlagAttribute : Attribute
{
}
