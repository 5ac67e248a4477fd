using System;

/// <summary>
/// Marks code with the <c>[Indexed]</c> annotation.
/// </summary>
internal sealed class IndexedAttribute : Attribute
{
}
