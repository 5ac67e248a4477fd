internal partial struct Color
{
    /// <summary>The colour as a float4 (r, g, b, a), as shaders take it.</summary>
    public FloatVector4 Vector => new FloatVector4(R, G, B, A);

    /// <summary>The colour rounded to the precision its packed value keeps, so it compares equal after a round trip.</summary>
    public Color Quantize() => FromPacked(ToPacked());

    /// <summary>The colour with every channel, alpha included, multiplied by the factor.</summary>
    public Color Multiply(float factor) => new Color(R * factor, G * factor, B * factor, A * factor);
}
