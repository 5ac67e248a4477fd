using System;

/// <summary>
/// Marks code with the <c>[Expression]</c> annotation.
/// </summary>
internal sealed class ExpressionAttribute : Attribute
{
}
