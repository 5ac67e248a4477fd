/// <summary>
/// Base class for the rules that decide whether a mesh sample is split further.
/// </summary>
internal abstract class MeshRefinerBase
{
    /// <summary>True when the sample at index, between left and right, should be split.</summary>
    public abstract bool ShouldSplit(int index, int left, int right, double threshold);

    /// <summary>Latches the settings for the next refinement pass.</summary>
    public abstract void Refresh();

    /// <summary>Reads the per-sample attributes of the mesh.</summary>
    public abstract void Bind(Mesh mesh);

    /// <summary>The refiner's kind and type name, for ToString.</summary>
    protected string Describe(string kind)
    {
        return kind + " (" + GetType().Name + ")";
    }
}
