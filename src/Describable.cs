/// <summary>A code-model node that can be described by a key type or a list of types.</summary>
internal interface Describable
{
}
