using System;

/// <summary>
/// Marks code with the <c>[Skip]</c> annotation.
/// </summary>
internal sealed class SkipAttribute : Attribute
{
}
