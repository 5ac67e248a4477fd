using System;

/// <summary>
/// Marks code with the <c>[Export]</c> annotation.
/// </summary>
internal sealed class ExportAttribute : Attribute
{
}
