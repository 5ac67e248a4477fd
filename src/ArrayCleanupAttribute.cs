using System;

/// <summary>
/// Marks code with the <c>[ArrayCleanup]</c> annotation.
/// </summary>
internal sealed class ArrayCleanupAttribute : Attribute
{
}
