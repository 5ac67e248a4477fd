using System;

/// <summary>
/// Marks code with the <c>[Synchronized]</c> annotation.
/// </summary>
internal sealed class SynchronizedAttribute : Attribute
{
}
