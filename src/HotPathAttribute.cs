using System;

/// <summary>
/// Marks code with the <c>[HotPath]</c> annotation.
/// </summary>
internal sealed class HotPathAttribute : Attribute
{
}
