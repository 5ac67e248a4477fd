using System;

/// <summary>
/// Marks code with the <c>[Ignored]</c> annotation.
/// </summary>
internal sealed class IgnoredAttribute : Attribute
{
}
