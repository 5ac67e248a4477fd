internal sealed partial class HorizonTracker
{
    /// <summary>The horizon sphere (Horizon).</summary>
    public Bounds3 Bounds => Horizon;

    /// <summary>The diameter of the horizon sphere.</summary>
    public double Size => Horizon.Radius * 2d;

    /// <summary>Whether the horizon encloses a whole body (IsCapped).</summary>
    public bool HasSnapshot => IsCapped;

    /// <summary>The unit of the tracked ground (Frame).</summary>
    public UnitOfMeasure Unit => Frame;
}
