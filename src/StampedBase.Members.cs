/// <summary>The render layer of visuals drawn with this style or timing; 0 unless set.</summary>
internal partial class StampedBase
{
    public int LayerIndex { get; set; }
}
