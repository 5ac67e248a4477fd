internal partial struct BlendMode
{
    /// <summary>The untransformed state (Identity), the default of a tile entry.</summary>
    public static BlendMode Normal => Identity;

    // Element names used by the GL effect parameters (row-major).
}
