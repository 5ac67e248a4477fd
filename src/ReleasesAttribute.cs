using System;

/// <summary>
/// Marks code with the <c>[Releases]</c> annotation.
/// </summary>
internal sealed class ReleasesAttribute : Attribute
{
}
