using System;

/// <summary>
/// Marks code with the <c>[Nullable]</c> annotation: a member whose value may be null.
/// </summary>
internal sealed class NullableAttribute : Attribute
{
}
