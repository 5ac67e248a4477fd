using System;

/// <summary>
/// Marks code with the <c>[Singleton]</c> annotation.
/// </summary>
internal sealed class SingletonAttribute : Attribute
{
}
