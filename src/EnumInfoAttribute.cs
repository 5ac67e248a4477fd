using System;

/// <summary>
/// Marks code with the <c>[EnumInfo]</c> annotation.
/// </summary>
internal sealed class EnumInfoAttribute : Attribute
{
}
