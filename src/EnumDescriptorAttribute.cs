using System;

/// <summary>
/// Marks code with the <c>[EnumDescriptor]</c> annotation.
/// </summary>
internal sealed class EnumDescriptorAttribute : Attribute
{
}
