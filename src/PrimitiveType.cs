/// <summary>A code-model node that names a type, parameter or namespace.</summary>
internal interface PrimitiveType
{
}
