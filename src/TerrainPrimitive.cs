/// <summary>
/// A primitive drawn on a terrain tile. The view sets the layer it is drawn with and whether the
/// current pass draws it.
/// </summary>
internal abstract class TerrainPrimitive : Attachment
{
    /// <summary>The index of the tile layer the primitive is drawn with.</summary>
    public int Layer { get; set; }

    /// <summary>The height at which the primitive lies, compared with layer sort orders.</summary>
    public double Altitude { get; set; }

    /// <summary>Whether the current pass draws the primitive.</summary>
    public bool IsActive { get; set; }

    /// <summary>The passes that draw the primitive; all by default.</summary>
    public long PassMask { get; set; } = -1L;
}
