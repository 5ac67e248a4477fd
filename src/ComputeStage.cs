/// <summary>
/// The compute stage of a shader program, with the workgroup size its attribute gives.
/// </summary>
internal sealed class ComputeStage
{
    public readonly (int X, int Y, int Z) WorkGroupSize;

    public ComputeStage(int x, int y, int z)
    {
        WorkGroupSize = (x, y, z);
    }
}
