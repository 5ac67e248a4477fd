internal sealed partial class HorizonTracker
{
    Bounds3 ICalculator.Bounds => Horizon;

    /// <summary>A capped model's horizon is the sphere around its body.</summary>
    bool ICalculator.HasBounds => IsCapped;

    /// <summary>The marks the tracker's queries start from (Location).</summary>
    MeshMarks IProgressReporter.Target
    {
        set { Location = value; }
    }
}
