internal sealed partial class HorizonTracker
{
    /// <summary>A tracker with its own distance query, distance field and ray intersector, attached with it.</summary>
    public HorizonTracker()
    {
        distanceQuery = new MinDistanceQuery();
        distanceField = new DistanceField();
        intersector = new RayIntersector();
    }

    Bounds3 ICalculator.Bounds => Horizon;

    /// <summary>A capped model's horizon is the sphere around its body.</summary>
    bool ICalculator.HasBounds => IsCapped;

    /// <summary>The marks the tracker's queries start from (Location).</summary>
    MeshMarks IProgressReporter.Target
    {
        set { Location = value; }
    }
}
