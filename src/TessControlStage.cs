/// <summary>
/// The tessellation control (patch) stage of a shader program: the control points of an input
/// patch and of an output patch, then the domain, partitioning and winding of the patch, in the
/// order of its attribute's arguments.
/// </summary>
internal sealed class TessControlStage
{
    public readonly int InputControlPoints;
    public readonly int OutputControlPoints;
    public readonly int Domain;
    public readonly int Partitioning;
    public readonly int Winding;

    public TessControlStage(int inputControlPoints, int outputControlPoints, int domain, int partitioning, int winding)
    {
        InputControlPoints = inputControlPoints;
        OutputControlPoints = outputControlPoints;
        Domain = domain;
        Partitioning = partitioning;
        Winding = winding;
    }
}
