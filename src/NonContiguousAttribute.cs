using System;

/// <summary>
/// Marks code with the <c>[NonContiguous]</c> annotation.
/// </summary>
internal sealed class NonContiguousAttribute : Attribute
{
}
