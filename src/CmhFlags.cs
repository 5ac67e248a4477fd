/// <summary>Unpacks the header flags that CmhEncoding packs.</summary>
internal static class CmhFlags
{
    public static ScanFlags ToScanFlags(int bits) => (ScanFlags)(bits & 0xFF);

    public static ViewFlags ToViewFlags(int bits) => (ViewFlags)(bits >> CmhEncoding.ViewShift & 0x3FF);

    public static int ToLayer(int bits) => bits << 4 >> 22;

    public static NameFlags ToNameFlags(int bits) => (NameFlags)bits;

    /// <summary>The parameter mode that CmhEncoding.Encode(int) packs.</summary>
    public static int ToMapping(int bits) => bits & 0xFF;
}
