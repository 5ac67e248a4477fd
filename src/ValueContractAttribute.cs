using System;

/// <summary>
/// Marks code with the <c>[ValueContract]</c> annotation.
/// </summary>
internal sealed class ValueContractAttribute : Attribute
{
}
