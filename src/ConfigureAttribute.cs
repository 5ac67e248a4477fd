using System;

/// <summary>
/// Marks code with the <c>[Configure]</c> annotation.
/// </summary>
internal sealed class ConfigureAttribute : Attribute
{
}
