using System;

/// <summary>
/// Marks code with the <c>[ArrayParam]</c> annotation.
/// </summary>
internal sealed class ArrayParamAttribute : Attribute
{
}
