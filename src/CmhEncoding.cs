/// <summary>
/// Packs the flags of a CMH node header: node features (ScanFlags) in bits 0-7, the part's view
/// flags in bits 8-17 and its layer, in 10-bit two's complement, in bits 18-27 (so no bits mean
/// layer 0). CmhFlags unpacks them.
/// </summary>
internal static class CmhEncoding
{
    internal const int ViewShift = 8;
    internal const int LayerShift = 18;

    public static int Encode(ScanFlags features) => (int)features & 0xFF;

    public static int Encode(ViewFlags flags, int layer) => ((int)flags & 0x3FF) << ViewShift | (layer & 0x3FF) << LayerShift;

    public static int Encode(NameFlags format) => (int)format;

    /// <summary>The texture mapping mode of a material parameter, one byte.</summary>
    public static int Encode(int mode) => mode & 0xFF;
}
