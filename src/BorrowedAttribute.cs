using System;

/// <summary>
/// Marks code with the <c>[Borrowed]</c> annotation.
/// </summary>
internal sealed class BorrowedAttribute : Attribute
{
}
