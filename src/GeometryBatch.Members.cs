internal sealed partial class GeometryBatch
{
    /// <summary>The zoom (Zoom).</summary>
    float IFloatStyle.Value
    {
        get { return Zoom; }
        set { Zoom = value; }
    }

    Direction3 IThemed.Direction => CurrentMode;
}
