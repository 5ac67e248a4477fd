/// <summary>An example block of documentation content.</summary>
internal sealed partial class ExampleNode
{
}
