using System;

/// <summary>
/// Marks code with the <c>[InterfaceContract]</c> annotation.
/// </summary>
internal sealed class InterfaceContractAttribute : Attribute
{
}
