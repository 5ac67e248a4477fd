/// <summary>
/// The geometry stage of a shader program: the input and output primitive kinds and the most
/// vertices one invocation emits, in the order of its attribute's arguments.
/// </summary>
internal sealed class GeometryStage
{
    public readonly int Input;
    public readonly int Output;
    public readonly int MaxVertices;

    public GeometryStage(int input, int output, int maxVertices)
    {
        Input = input;
        Output = output;
        MaxVertices = maxVertices;
    }
}
