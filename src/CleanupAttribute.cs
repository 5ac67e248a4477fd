using System;

/// <summary>
/// Marks code with the <c>[Cleanup]</c> annotation.
/// </summary>
internal sealed class CleanupAttribute : Attribute
{
}
