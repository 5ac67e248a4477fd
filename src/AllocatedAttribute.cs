using System;

/// <summary>
/// Marks code with the <c>[Allocated]</c> annotation.
/// </summary>
internal sealed class AllocatedAttribute : Attribute
{
}
