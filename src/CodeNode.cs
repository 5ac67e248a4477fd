/// <summary>A node that can be written back as source code.</summary>
internal partial interface CodeNode
{
}
