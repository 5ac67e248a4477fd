using System;

/// <summary>
/// Marks code with the <c>[Input]</c> annotation.
/// </summary>
internal sealed class InputAttribute : Attribute
{
}
