using System;

/// <summary>
/// Marks code with the <c>[Owner]</c> annotation.
/// </summary>
internal sealed class OwnerAttribute : Attribute
{
}
