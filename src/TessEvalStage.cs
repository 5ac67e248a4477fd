/// <summary>
/// The tessellation evaluation (vertex) stage of a shader program: the control points of a patch,
/// then its domain, partitioning and winding, in the order of its attribute's arguments.
/// </summary>
internal sealed class TessEvalStage
{
    public readonly int ControlPoints;
    public readonly int Domain;
    public readonly int Partitioning;
    public readonly int Winding;

    public TessEvalStage(int controlPoints, int domain, int partitioning, int winding)
    {
        ControlPoints = controlPoints;
        Domain = domain;
        Partitioning = partitioning;
        Winding = winding;
    }
}
