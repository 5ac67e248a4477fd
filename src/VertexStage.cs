/// <summary>
/// The vertex stage of a shader program; its attribute takes no arguments.
/// </summary>
internal sealed class VertexStage
{
}
